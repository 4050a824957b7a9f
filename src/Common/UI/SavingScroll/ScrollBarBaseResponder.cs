using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Shared base for scroll-bar input responders. It holds the scroll bar that ScrollBar.Init
    /// assigns and converts pointer positions into the bar area's local space.
    /// </summary>
    public class ScrollBarBaseResponder : EventResponder
    {
        protected ScrollBar scrollBar;

        public void SetScrollBar(ScrollBar scrollBar)
        {
            this.scrollBar = scrollBar;
        }

        protected Vector2 GetPressingLocalPositionVector2(PointerEventData eventData)
        {
            // Returns zero when there is no bar, no area or no event data.
            if (scrollBar == null) return Vector3.zero;
            if (scrollBar.AreaRectTransform == null) return Vector3.zero;
            if (eventData == null) return Vector3.zero;
            Vector2 localCursor;
            // Converts the screen point to the area's local coordinates using the press camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(scrollBar.AreaRectTransform, eventData.position, eventData.pressEventCamera, out localCursor);
            return localCursor;
        }

        /// <summary>
        /// Adjust the position between 0.0f and 1.0f.
        /// </summary>
        protected float AdjustPosition(float position)
        {
            // Clamps to 0..1, e.g. 1.3 becomes 1 and -0.2 becomes 0.
            return Mathf.Max(0.0f, Mathf.Min(1.0f, position));
        }
    }
}
