/*
 * Map swipe and pinch gestures do nothing while a tile is being taken out during editing.
 */
using Belretec.Common.UI.Input.Multi;

namespace Belretec.Island
{
    public class IslandEditingTakingOutState : IslandEditingBase
    {
        public override void MultiSwipeMap(SwipeSet collection)
        {
        }

        public override void PinchSwirlMap(PinchSwirlSet collection)
        {
        }
    }
}
