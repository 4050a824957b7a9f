/*
 * Withdraw button of the tile warehouse, enabled only when the current island child allows
 * withdrawing the selected tiles. Its state is rechecked when the warehouse selection changes,
 * using the passed list, and when the repository raises ClientTilesChanged, using the selection
 * read from the root. A click calls the root's ClickWithdrawButton, and OnDestroy drops both
 * subscriptions before the base cleanup.
 */
using System.Collections.Generic;

namespace Belretec.Island.UI.TileWarehouse
{
    public class WithdrawTilesButton : Belretec.Common.UI.Input.ButtonEventTrigger
    {
        protected override void Start()
        {
            base.Start();
            TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIdsChanging, true);
            onClick.AddListener(TileWarehouseUIRoot.Instance.ClickWithdrawButton);
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        protected override void OnDestroy()
        {
            // Each unsubscribe is skipped when its owner no longer exists, as can happen during
            // teardown.
            if (TileWarehouseUIRoot.Instance != null)
            {
                TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.UnresistChangedListener(OnSelectingOwnedTileIdsChanging);
            }

            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }

            base.OnDestroy();
        }

        private void OnSelectingOwnedTileIdsChanging(List<long> ownedTileIds)
        {
            SetState(ownedTileIds);
        }

        private void OnClientTilesChanged(HashSet<long> ownedTileIds)
        {
Debug.LogWarning("### Start OnClientTilesChanged - " + GetType().Name);
            // With no root or no Variables, the error is logged and the button keeps its last
            // state.
            if (TileWarehouseUIRoot.Instance == null)
            {
                Debug.LogError("cannot find tile warehouse ui root");
                return;
            }
            if (TileWarehouseUIRoot.Instance.Variables == null)
            {
                Debug.LogError("cannot find tile warehouse ui variables");
                return;
            }
            // A tile change can alter what is withdrawable while the selection stays the same, so
            // the check is rerun with the current selection.
            SetState(TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.Enumerable);
        }

        private void SetState(IEnumerable<long> selectingOwnedTileIds)
        {
            if (CanWithdraw(selectingOwnedTileIds))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        private bool CanWithdraw(IEnumerable<long> selectingOwnedTileIds)
        {
            return IslandSceneRoot.Instance.CurrentChild.CanWithdrawTilesFromTileWarehouseUI(selectingOwnedTileIds);
        }
    }
}
