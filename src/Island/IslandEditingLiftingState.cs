/*
 * Handles input while a tile is lifted: dragging updates the tile's appearance from the pointer
 * position, and release either stores the tile in the warehouse or places it, through the shared
 * editing helpers. Map swipe, pinch, rotation and late update tasks are ignored in this state, so
 * the map stays still while a tile is dragged.
 */
using Belretec.Common.UI.Input.Multi;
using Belretec.Island.UI.IslandEditing;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
    public class IslandEditingLiftingState : IslandEditingBase
    {
        /// <summary>
        /// IslandButtonが移動中で指に従うとき
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="eventData"></param>
        public override void DragTile(long ownedTileId, PointerEventData eventData)
        {
            this.DragTileInEditingState(eventData);
        }

        /// <summary>
        /// IslandButtonを指でリリースするとき
        /// </summary>
        /// <param name="ownedTileId"></param>
        /// <param name="eventData"></param>
        public override void PointerUpTile(long ownedTileId, PointerEventData eventData)
        {
            this.PointerUpTileInEditingState(ownedTileId, eventData);
        }

        public override void DoLateUpdateTask()
        {
            // Left empty so no late update task runs while a tile is lifted.
            return;
        }

        /// <summary>
        /// マップを移動する
        /// </summary>
        /// <param name="collection"></param>
        public override void MultiSwipeMap(SwipeSet collection)
        {
            // Swipes are ignored, so the map does not scroll under a dragged tile.
            return;
        }

        /// <summary>
        /// 回転とズームをする
        /// </summary>
        /// <param name="collection"></param>
        public override void PinchSwirlMap(PinchSwirlSet collection)
        {
            // Pinch and rotate gestures are ignored, so zoom and angle stay fixed during the drag.
            return;
        }
    }
}
