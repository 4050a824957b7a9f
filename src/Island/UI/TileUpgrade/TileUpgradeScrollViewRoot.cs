/*
 * Feeds the upgrade screen's scroll list: at Start it sets the empty-list message and subscribes
 * to the selectable-id list of TileUpgradeUIRoot, and every change re-initialises the
 * TileScrollView with the new ids. The scroll view and a readiness flag are exposed through the
 * IPlaneUIStarter members, and the subscription is removed on destroy when the root still exists.
 */
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;
using Belretec.Island.UI.TileScroll;
using UnityEngine;
using UnityEngine.Rendering;

namespace Belretec.Island.UI.TileUpgrade
{
    public class TileUpgradeScrollViewRoot : MonoBehaviour, IPlaneUIStarter
    {
        private const string EmptyScrollViewMessage = "該当する島がありません";

        [SerializeField]
        private TileScrollView tileScrollView;
        [SerializeField]
        private RectTransform emptyScrollViewMessageParent;

        /// <summary>
        /// Set to true by the init-finished callback passed in OnSelectableOwnedTileIdsChanged.
        /// </summary>
        private bool isPrepared;

        public SavingScrollView ScrollView => this.tileScrollView;
        public bool IsPrepared => this.isPrepared;
        
        private void Start()
        {
            this.tileScrollView.SetEmptyScrollViewMessage(emptyScrollViewMessageParent, EmptyScrollViewMessage);
            var tileUpgradeUIVariables = OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables;
            
            tileUpgradeUIVariables.SelectableOwnedTileIds.ResistChangedListener(OnSelectableOwnedTileIdsChanged, true);
        }
        
        private void OnSelectableOwnedTileIdsChanged(System.Collections.Generic.List<long> ownedTileIds)
        {
            this.tileScrollView.Init(
                ownedTileIds, 
                new ScrollViewInitParameter().SetCallbackInitFinished(() => isPrepared = true));
        }
        
        private void OnDestroy()
        {
            if (OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance != null)
            {
                var tileUpgradeUIVariables = OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables;
                tileUpgradeUIVariables.SelectableOwnedTileIds.UnresistChangedListener(OnSelectableOwnedTileIdsChanged);
            }
        }
    }
}
