/*
 * Handles input while a tile is lifted at home. Dragging updates the pointer position, and
 * releasing places the tile and moves to PlacingHome. Late update, map swipe and pinch are empty,
 * so they do nothing in this state.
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

namespace Belretec.Island
{
    public class IslandHomeLiftingState : IslandHomeBase
    {
        public override void DragTile(long ownedTileId, PointerEventData eventData)
        {
            UpdatePointerPosition(eventData);
        }

        public override void PointerUpTile(long ownedTileId, PointerEventData eventData)
        {
            // The tile is placed before the state switch, so PlacingHome begins with the tile
            // already set down.
            PlaceLiftingTile(ownedTileId);
            IslandSceneRoot.Instance.ChangeState(IslandState.PlacingHome);
        }

        public override void DoLateUpdateTask()
        {
        }

        public override void MultiSwipeMap(SwipeSet collection)
        {
        }

        public override void PinchSwirlMap(PinchSwirlSet collection)
        {
        }
    }
}
