/*
 * Handles the island home state in which one tile, whose id is held in
 * IslandVariables.MovingOwnedTileId, is being moved. Pressing that tile stores the pointer
 * position, switches to LiftingHome and lifts the tile; clicking another tile or blank ground
 * cancels the move. Cancelling puts the tile back at the original coordinates stored in
 * IslandVariables. Leaving through the warehouse, editing or hidden-UI buttons cancels first.
 * Confirming calls IslandUtility.ConfirmEditingSilently only when all tiles lie in the placable
 * area.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using Belretec.Constants;
using Belretec.Island.UI.TileCommand;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
	public class IslandHomePlacingState : IslandHomeBase
	{
		#region overrides

		public IslandHomePlacingState()
		{
		}

		public override void PointerDownTile(long ownedTileId, PointerEventData eventData)
		{
			if (ownedTileId == IslandVariables.Instance.MovingOwnedTileId.Value)
			{
				UpdatePointerPosition(eventData);
				IslandSceneRoot.Instance.ChangeState(IslandState.LiftingHome);
				ClientTileRepository.Instance.Lift(ownedTileId);
			}
		}

		public override void PointerClickTile(long ownedTileId, PointerEventData eventData)
		{
			if (ownedTileId == IslandVariables.Instance.MovingOwnedTileId.Value)
			{
				return;
			}

			ClickCancelMovingButton();
		}

		public override void PointerClickBlankPlane(PointerEventData eventData)
		{
			ClickCancelMovingButton();
		}

		public override void ClickShowWarehouseButton()
		{
			// Restores the tile and returns to NormalHome before the base handler runs.
			CancelMoveing();
			IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
			base.ClickShowWarehouseButton();
		}

		public override void ClickTransitionToEditingStateButton()
		{
			CancelMoveing();
			base.ClickTransitionToEditingStateButton();
		}

		public override void ClickTransitionToHiddenUIStateButton()
		{
			CancelMoveing();
			base.ClickTransitionToHiddenUIStateButton();
		}

		public override void ClickConfirmMovingButton()
		{
			// If any tile lies outside the placable area, the press is ignored and the state stays
			// unchanged.
			if (!ClientTileRepository.Instance.AreAllTilesInPlacableArea())
			{
				return;
			}

			IslandUtility.ConfirmEditingSilently();
			IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
		}

		public override void ClickCancelMovingButton()
		{
			CancelMoveing();
			IslandSoundRoot.Instance.PlaySELoadASync(SoundConst.CancelSEPath, 0.1f);
			IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
		}

		#endregion overrides

		#region private methods

		private void CancelMoveing()
		{
			// Without a moving tile id nothing can be restored, so the error is logged and the
			// tiles stay where they are.
			if (!IslandVariables.Instance.MovingOwnedTileId.Value.HasValue)
			{
				UnityEngine.Debug.LogError("has not set moving owned tile id");
				return;
			}

			ClientTileRepository.Instance.Place(IslandVariables.Instance.MovingOwnedTileId.Value.Value, IslandVariables.Instance.MovintTileOriginalCoordinates);
		}

		#endregion private methods
	}
}
