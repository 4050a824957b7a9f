using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Horizontal axis of the page-click behaviour.
    /// </summary>
    public class HorizontalScrollBarAreaResponder : ScrollBarAreaResponder
    {
        /// <summary>
        /// Return the horizontal position of the pressing event data.
        /// </summary>
        /// <param name="eventData">The pointer event data.</param>
        /// <return>The horizontal position of the pressing event data.</return>
        protected override float GetPressingLocalPosition(PointerEventData eventData)
        {
            return GetPressingLocalPositionVector2(eventData).x;
        }

        /// <summary>
        /// Return horizontal position of the knob.
        /// </summary>
        protected override float KnobLocalPosition => GetKnobLocalPositionVector3().x;

        /// <summary>
        /// Return or set the normalized horizontal position of knob.
        /// </summary>
        protected override float NormalizedPosition
        {
            get
            {
                // With no scroll bar or view attached, the reading is the middle, 0.5.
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
        /// Return related page ratio.
        /// </summary>
        protected override float PageRatio
        {
            get
            {
                // A default of 1 makes a click move a full range.
                if (scrollBar == null) return 1.0f;
                if (scrollBar.ScrollView == null) return 1.0f;
                return scrollBar.ScrollView.HorizontalPageRatio;
            }
        }
    }
}
