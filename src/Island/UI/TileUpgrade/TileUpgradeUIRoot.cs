/*
 * Root of the tile upgrade screen. It reads the solvent tile id from the plane UI argument and
 * hands it to the shared Variables and to the Builder. Button clicks become either changes to the
 * selection in Variables or navigation. A sort or filter change is applied by rebuilding Variables
 * for the same solvent tile.
 */
using System.Linq;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Home;
using UnityEngine;

namespace Belretec.Island.UI.TileUpgrade
{
    public class TileUpgradeUIRoot : IslandSingletonMonoBehaviour<TileUpgradeUIRoot>,
        IBackButtonOwner,
        IHomeButtonOwner,
        ISortAndFilterButtonOwner
    {
        /// <summary>
        /// Fallback bench count used when none is available; 0 makes auto select do nothing.
        /// </summary>
        private const int BenchTileCountWhenError = 0;

        [SerializeField] private TileUpgradeUIVariables variables;
        [SerializeField] private TileUpgradeUIBuilder builder;
        [SerializeField] private Island.UI.TileScroll.TileScrollStorekeeper scrollStorekeeper;

        public TileUpgradeUIVariables Variables => variables;
        public TileUpgradeUIBuilder Builder => builder;
        public Island.UI.TileScroll.TileScrollSetting ScrollSetting => scrollStorekeeper.ScrollSetting;

        private void Start()
        {
            var uiParent = PlaneParentUIRoot.GetInstance(gameObject.scene);
            var optArgument = uiParent.GetUIArgument<TileUpgradeUIArgument>();
            // Without an argument, neither Variables nor Builder is initialised and the lists stay
            // empty.
            if (optArgument.IsDefined)
            {
                var ownedTileId = optArgument.Get().OwnedTileId;
                Variables.Init(ownedTileId);
                Builder.Init(ownedTileId);
            }
        }

        public void ClickClearButton()
        {
            Variables.SelectingOwnedTileIds.Clear();
        }

        /// <summary>
        /// 足りない本数のタイルを自動で選択する
        /// </summary>
        public void ClickSelectAutoButton()
        {
            // Example: 5 tiles needed with 2 selected gives diff 3, so the first 3 addable ids are
            // added.
            var diff = Variables.BenchTileCount(BenchTileCountWhenError) - Variables.SelectingOwnedTileIds.Count;
            if (diff <= 0)
            {
                return;
            }
            // ToList is needed because AddableOwnedTileIds lazily excludes the current selection.
            // Adding to the selection while that sequence is still being walked would change its
            // source mid-enumeration.
            Variables.AddableOwnedTileIds.Take(diff).ToList().ForEach(Variables.SelectingOwnedTileIds.Add);
        }

        /// <summary>
        /// 強化するボタンを押した
        /// </summary>
        public void ClickUpgradeButton()
        {
            // ToList hands over a new list, so later edits to the selection do not change what the
            // confirmation received.
            Island.UI.TileUpgradeConfirmation.TileUpgradeConfirmationUICanvas.Open(
                Variables.SolventOwnedTileId,
                Variables.SelectingOwnedTileIds.Enumerable.ToList(),
                gameObject.scene
            );
        }

        public void ClickHomeButton()
        {
            IslandSceneRoot.Instance.CurrentChild.ClickHomeButtonOnIslandBasicUI();
        }

        public void ClickBackButton()
        {
            var uiParent = PlaneParentUIRoot.GetInstance(gameObject.scene);
            uiParent.PopUI(PlaneUIName.IslandHome);
        }
        // ISortAndFilterButtonOwner
        public void ChangeSortAndFilter() {}
        public void FinishChangingSortAndFilter()
        {
            // Running Init again re-filters and re-sorts the selectable list, and any selected ids
            // that no longer pass the filter are dropped.
            Variables.Init(Variables.SolventOwnedTileId);
        }
        public ISortKeys SortKeys => Variables.SortKeys;
        public IFilterGroups FilterGroups => Variables.FilterGroups;
        public Belretec.Common.Storage.Local.UIUsingSortAndFilter UIId => Variables.UIId;
    }
}
