/*
 * Handles input while one tile is chosen for placement in island editing, with the shared
 * EditingOwnedTileId variable holding that choice. Pressing the chosen tile lifts it and moves to
 * TakingOutEditing. Clicking another tile makes that tile the chosen one. Removing it to the
 * warehouse, removing all tiles or clicking the blank plane clears the choice and returns to
 * NormalEditing. Save, cancel and undo hand off to the base editing routines.
 */
namespace Belretec.Island
{
    public class IslandEditingPlacingState : IslandEditingBase
    {
        public override void PointerDownTile(long ownedTileId, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Only the already chosen tile can be lifted; a press on any other tile does nothing
            // here, and the click that follows moves the choice to that tile instead.
            if (IslandVariables.Instance.EditingOwnedTileId.Value != ownedTileId) return;

            if (!IslandUtility.CanEditTile()) return;

            // The pointer position is recorded before the lift, so the lifted tile starts from
            // where the finger is.
            UpdatePointerPosition(eventData);

            ClientTileRepository.Instance.Lift(ownedTileId);

            IslandSceneRoot.Instance.ChangeState(IslandState.TakingOutEditing);
        }

        public override void PointerClickTile(long ownedTileId, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Clicking the tile that is already chosen leaves the variable untouched rather than
            // setting the same value again.
            if (IslandVariables.Instance.EditingOwnedTileId.Value == ownedTileId) return;

            IslandVariables.Instance.EditingOwnedTileId.SetValue(ownedTileId);
        }

        public override void ClickRemoveOneToWarehouseButton(long ownedTileId)
        {
            IslandChildRoot.RemoveClientTile(ownedTileId, ClientTileRepository.Instance.RemoveToWarehouse);
            // The removed tile's id is cleared before the switch to NormalEditing, so the choice
            // never points at a tile that has gone to the warehouse.
            UnselectEditingOwnedTile();
            IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing);
        }

        public override void PointerClickBlankPlane(UnityEngine.EventSystems.PointerEventData eventData)
        {
            UnselectEditingOwnedTile();
            IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing);
        }

        public override void ClickSaveEditingButton()
        {
            // The choice is cleared before SaveEditing runs.
            UnselectEditingOwnedTile();
            SaveEditing();
        }

        public override void ClickCancelEditingButton()
        {
            CancelEditing();
        }

        public override void ClickUndoEditingButton()
        {
            IslandVariables.Instance.EditingOwnedTileId.SetValue(null);

            UndoEditing();
        }

        public override void ClickRemoveAllToWarehouseButton()
        {
            RemoveAllTilesToWarehouse();
            IslandVariables.Instance.EditingOwnedTileId.SetValue(null);
            IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing);
        }

        private void UnselectEditingOwnedTile()
        {
            IslandVariables.Instance.EditingOwnedTileId.SetValue(null);
        }
    }
}
