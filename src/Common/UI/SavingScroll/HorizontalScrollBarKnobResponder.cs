using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Horizontal axis of knob dragging.
    /// </summary>
    public class HorizontalScrollBarKnobResponder : ScrollBarKnobResponder
    {
        /// <summary>
        /// Returns the pressing event data of horizontal direction.
        /// </summary>
        /// <param name="eventData">The event data</param>
        /// <return>The horizontal position of the pressing event data.</return>
        protected override float GetPressingLocalPosition(PointerEventData eventData)
        {
            return GetPressingLocalPositionVector2(eventData).x;
        }

        /// <summary>
        /// Returns or sets the normalized horizontal position.
        /// </summary>
        protected override float NormalizedPosition
        {
            get
            {
                // Without a view, the reading is 0.5 and writes do nothing.
                if (scrollBar == null) return 0.5f;
                if (scrollBar.ScrollView == null) return 0.5f;
                return scrollBar.ScrollView.HorizontalPosition;
            }

            set
            {
                if (scrollBar == null) return;
                if (scrollBar.ScrollView == null) return;
                scrollBar.ScrollView.HorizontalPosition = value;
            }
        }

        /// <summary>
        /// Returns the width of the area.
        /// </summary>
        protected override float ScrollBarAreaSize
        {
            get
            {
                // These fallbacks are 1 for both the area and the knob, so their difference is 0
                // and the drag maths divides by zero. OnDrag returns early in those cases.
                if (scrollBar == null) return 1.0f;
                if (scrollBar.AreaRectTransform == null) return 1.0f;
                return scrollBar.AreaRectTransform.rect.width;
            }
        }

        /// <summary>
        /// Returns the width of knob.
        /// </summary>
        protected override float ScrollBarKnobSize
        {
            get
            {
                if (scrollBar == null) return 1.0f;
                if (scrollBar.KnobRectTransform == null) return 1.0f;
                return scrollBar.KnobRectTransform.rect.width;
            }
        }
    }
}
