/*
 * Sell button of the tile warehouse, enabled only when the current island child allows selling the
 * selected tiles. The state is rechecked when the warehouse selection changes and when the
 * repository raises ClientTilesChanged, and a click calls the root's ClickSellButton.
 */
using System.Collections.Generic;

namespace Belretec.Island.UI.TileWarehouse
{
    public class SellTilesButton : Belretec.Common.UI.Input.ButtonEventTrigger
    {
        protected override void Start()
        {
            base.Start();
            TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIdsChanging, true);
            onClick.AddListener(TileWarehouseUIRoot.Instance.ClickSellButton);
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        protected override void OnDestroy()
        {
            // The repository handler is removed only while the repository still exists.
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }

            base.OnDestroy();
        }

        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // The event's id set is not used; the sale check runs against the current warehouse
            // selection read from the root.
            SetState(TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.Enumerable);
        }

        private void OnSelectingOwnedTileIdsChanging(List<long> ownedTileIds)
        {
            // A selection change passes the new list directly, so the root is not consulted here.
            SetState(ownedTileIds);
        }

        private void SetState(IEnumerable<long> selectingOwnedTileIds)
        {
            if (CanSell(selectingOwnedTileIds))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        private bool CanSell(IEnumerable<long> selectingOwnedTileIds)
        {
            return IslandSceneRoot.Instance.CurrentChild.CanSellTilesFromTileWarehouseUI(selectingOwnedTileIds);
        }
    }
}
