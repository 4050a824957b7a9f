using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Vertical Scroll Bar Area Responder.
    /// </summary>
    public class VerticalScrollBarAreaResponder : ScrollBarAreaResponder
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
        /// Return vertical position of the knob.
        /// </summary>
        protected override float KnobLocalPosition => GetKnobLocalPositionVector3().y;

        /// <summary>
        /// Return or set the normalized vertical position of knob.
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
        /// Return related page ratio.
        /// </summary>
        protected override float PageRatio
        {
            get
            {
                // A default of 1 makes a click move a full range.
                if (scrollBar == null) return 1.0f;
                if (scrollBar.ScrollView == null) return 1.0f;
                return scrollBar.ScrollView.VerticalPageRatio;
            }
        }
    }
}
