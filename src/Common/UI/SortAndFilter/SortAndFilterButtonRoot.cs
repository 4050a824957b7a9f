using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// The sort and filter button of a list screen: it shows the top sort key and whether a
    /// filter is on, and opens the sort and filter menu for its owner.
    /// </summary>
    public class SortAndFilterButtonRoot : MonoBehaviour
    {
        [SerializeField]
        private ButtonEventTrigger button;

        [SerializeField]
        private Text sortKeyNameText;

        [SerializeField]
        private GameObject filterEnabledMark;

        private ISortAndFilterButtonOwner owner;

        public void Init(ISortAndFilterButtonOwner owner)
        {
            this.owner = owner;
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(Open);
            }
            Refresh();
        }

        public void Open()
        {
            SortAndFilterUICanvas.Open(new Caller(this), gameObject.scene);
        }

        private void Refresh()
        {
            if (owner == null)
            {
                return;
            }
            if (sortKeyNameText != null)
            {
                var topSortKey = owner.SortKeys.TopSortKey;
                sortKeyNameText.text = topSortKey != null ? topSortKey.Name : string.Empty;
            }
            if (filterEnabledMark != null)
            {
                filterEnabledMark.SetActive(owner.FilterGroups.Enabled);
            }
        }

        /// <summary>
        /// Hands the menu's calls on to the owner and refreshes the button with them.
        /// </summary>
        private class Caller : ISortAndFilterUICaller
        {
            private readonly SortAndFilterButtonRoot root;

            public Caller(SortAndFilterButtonRoot root)
            {
                this.root = root;
            }

            public void ChangeSortAndFilter()
            {
                root.owner.ChangeSortAndFilter();
                root.Refresh();
            }

            public void FinishChangingSortAndFilter()
            {
                root.owner.FinishChangingSortAndFilter();
                root.Refresh();
            }

            public ISortKeys SortKeys
            {
                get { return root.owner.SortKeys; }
            }

            public IFilterGroups FilterGroups
            {
                get { return root.owner.FilterGroups; }
            }
        }
    }
}
