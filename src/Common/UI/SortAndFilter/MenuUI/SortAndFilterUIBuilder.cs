/*
 * Builds the sort-and-filter window when it opens: the frame, three decorated plates, a grid of
 * sort buttons and one toggle per filter. It reads the sort keys and filter groups from the
 * scene's SortAndFilterUIVariables, which must already hold the caller.
 */
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter.MenuUI
{
    public class SortAndFilterUIBuilder : MonoBehaviour
    {
        private const string Title = "ソート＆フィルター";
        /// <summary>
        /// Sort buttons fill rows of six, from left to right and then downward.
        /// </summary>
        private const int SortKeyItemCountPerRow = 6;
        private const float SortKeyItemHorizontalInterval = 236f;
        private const float SortKeyItemVerticalInterval = 128f;
        private const float SortKeyItemLeftMargin = 169f;
        private const float SortKeyItemTopMargin = 48f;

        [SerializeField]
        RectTransform windowRectTransform;
        [SerializeField]
        RectTransform sortPlateParent;
        [SerializeField]
        RectTransform filterPlateParent;
        [SerializeField]
        RectTransform filterButtonsParent;
        [SerializeField]
        RectTransform bottomPlateParent;
        [SerializeField]
        FilterAssets filterAssets;
        [SerializeField]
        SortButton sortKeyItemPrefab;
        [SerializeField]
        FilterEventResponder filterItemPrefab;

        /// <summary>
        /// SortAndFilterUIRoot.Init calls this only after Variables.Init, because the last two
        /// steps read the caller's sort keys and filter groups.
        /// </summary>
        public void Build()
        {
            CreateWindow();
            CreateSortPlate();
            CreateFilterPlate();
            CreateBottomPlate();
            CreateSortKeyItems(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.SortKeys);
            CreateFilterItems(SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Variables.FilterGroups);
        }

        private void CreateWindow()
        {
            WindowInstantiater.CreateWindow(windowRectTransform, Title);
        }

        private void CreateSortPlate()
        {
            var widgets = MarblePlateInstantiater.CreatePlate(sortPlateParent);
            widgets.SetHalfGrayColor();
        }

        private void CreateFilterPlate()
        {
            var widgets = MarblePlateInstantiater.CreatePlate(filterPlateParent);
            widgets.SetHalfGrayColor();
        }

        private void CreateBottomPlate()
        {
            var widgets = MarblePlateInstantiater.CreatePlate(bottomPlateParent);
            widgets.SetGrayColor();

            CornerDecorationInstantiater.CreateDecoration(widgets.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetGrayColor();
        }

        private void CreateSortKeyItems(ISortKeys sortKeys)
        {
            var index = 0;
            foreach(var sortKey in sortKeys.EnumerateSortKeysToDisplay())
            {
                // Example: index 7 gives y = 1 and x = 1, which places the button at (236 + 169,
                // -(128 + 48)) = (405, -176).
                var y = index / SortKeyItemCountPerRow;
                var x = index % SortKeyItemCountPerRow;
                var sortButton = Instantiate(sortKeyItemPrefab);
                // Passing false keeps the prefab's local layout instead of its world position.
                sortButton.transform.SetParent(sortPlateParent, false);

                (sortButton.transform as RectTransform).anchoredPosition =
                new Vector2(
                    x * SortKeyItemHorizontalInterval + SortKeyItemLeftMargin,
                    -(y * SortKeyItemVerticalInterval + SortKeyItemTopMargin)
                );

                sortButton.Init(sortKey);
                index++;
            }
        }

        private void CreateFilterItems(IFilterGroups filterGroups)
        {
            // Unlike the sort buttons, these items get no position here. They are created in the
            // order that EnumerateFilters returns the filters.
            foreach(var filter in filterGroups.EnumerateFilters())
            {
                var filterItem = Instantiate(filterItemPrefab);
                filterItem.transform.SetParent(filterButtonsParent, false);
                filterItem.Init(filter, filterAssets);
            }
        }
    }
}
