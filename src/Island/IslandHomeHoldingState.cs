/*
 * Handles input while a tile is held after a press. A drag drops the hold and returns to
 * NormalHome, releasing selects the tile, and a long press lifts the tile through LiftTile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.Input.Multi;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Island.UI.TileUpgrade;
using Belretec.Island.UI.TileCommand;
using Belretec.Island.Marionettes;

namespace Belretec.Island
{
    public class IslandHomeHoldingState : IslandHomeBase
    {
        public override void BeginDragTile(long ownedTileId, PointerEventData eventData)
        {
            // The drag only cancels the hold and changes state; the tile is neither selected nor
            // moved.
            IslandVariables.Instance.HoldingOwnedTileId.SetValue(null);

            IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
        }

        public override void PointerUpTile(long ownedTileId, PointerEventData eventData)
        {
            var holdingOwnedTileId = IslandVariables.Instance.HoldingOwnedTileId.Value;

            // Release selects the tile only if the hold is still set, and clears the hold first so
            // SelectTile starts from a clean state.
            if (holdingOwnedTileId != null)
            {
                IslandVariables.Instance.HoldingOwnedTileId.SetValue(null);

                SelectTile(ownedTileId);
            }
        }

        public override void LongPressTile(long ownedTileId)
        {
            var holdingOwnedTileId = IslandVariables.Instance.HoldingOwnedTileId.Value;

            // The long press lifts only while the hold is still set; LiftTile clears the hold
            // itself.
            if (holdingOwnedTileId != null)
            {
                LiftTile(ownedTileId);
            }
        }
    }
}
