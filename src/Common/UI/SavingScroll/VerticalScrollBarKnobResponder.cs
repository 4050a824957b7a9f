using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Vertical axis of knob dragging. Dragging upward increases the position.
    /// </summary>
    public class VerticalScrollBarKnobResponder : ScrollBarKnobResponder
    {
        /// <summary>
        /// Returns the pressing event data of vertical direction.
        /// </summary>
        /// <param name="eventData">The event data</param>
        /// <return>The vertical position of the pressing event data.</return>
        protected override float GetPressingLocalPosition(PointerEventData eventData)
        {
            return GetPressingLocalPositionVector2(eventData).y;
        }

        /// <summary>
        /// Returns or sets the normalized vertical position.
        /// </summary>
        protected override float NormalizedPosition
        {
            get
            {
                // Without a view, the reading is 0.5 and writes do nothing.
                if (scrollBar == null) return 0.5f;
                if (scrollBar.ScrollView == null) return 0.5f;

                return scrollBar.ScrollView.VerticalPosition;
            }

            set
            {
                if (scrollBar == null) return;
                if (scrollBar.ScrollView == null) return;

                scrollBar.ScrollView.VerticalPosition = value;
            }
        }

        /// <summary>
        /// Returns the height of the area.
        /// </summary>
        protected override float ScrollBarAreaSize
        {
            get
            {
                // These fallbacks of 1 cancel out to 0. OnDrag returns early before they could be
                // used.
                if (scrollBar == null) return 1.0f;
                if (scrollBar.AreaRectTransform == null) return 1.0f;
                return scrollBar.AreaRectTransform.rect.height;
            }
        }

        /// <summary>
        /// Returns the height of knob.
        /// </summary>
        protected override float ScrollBarKnobSize
        {
            get
            {
                if (scrollBar == null) return 1.0f;
                if (scrollBar.KnobRectTransform == null) return 1.0f;
                return scrollBar.KnobRectTransform.rect.height;
            }
        }
    }
}
