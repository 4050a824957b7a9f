/*
 * Place button of the tile warehouse, enabled only when the current island child allows placing
 * the selected tiles. Its state is rechecked on two triggers. A selection change passes in the new
 * list, and a ClientTilesChanged event from the repository causes the current selection to be read
 * from the root. A click calls the root's ClickPlaceButton, and OnDestroy removes both
 * subscriptions before the base cleanup.
 */
using System.Collections.Generic;

namespace Belretec.Island.UI.TileWarehouse
{
    public class PlaceTilesButton : Belretec.Common.UI.Input.ButtonEventTrigger
    {
        protected override void Start()
        {
            base.Start();
            TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIdsChanging, true);
            onClick.AddListener(TileWarehouseUIRoot.Instance.ClickPlaceButton);
Debug.LogWarning("### Add OnClientTilesChanged - " + GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        /// <summary>
        /// Each subscription is removed only if its owner still exists, since either one can
        /// already be destroyed during teardown.
        /// </summary>
        protected override void OnDestroy()
        {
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
            // If the root or its Variables is gone, the error is logged and the button keeps its
            // last state.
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
            // The event's id set is ignored because the placing check needs the whole current
            // selection.
            SetState(TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.Enumerable);
        }

        private void SetState(IEnumerable<long> selectingOwnedTileIds)
        {
            if (CanPlace(selectingOwnedTileIds))
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        private bool CanPlace(IEnumerable<long> selectingOwnedTileIds)
        {
            return IslandSceneRoot.Instance.CurrentChild.CanPlaceTilesFromTileWarehouseUI(selectingOwnedTileIds);
        }
    }
}
