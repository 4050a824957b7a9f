using Belretec.Common.UI.Input.Single;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Vertical or horizontal Scroll Bar Area Responder
    /// </summary>
    public abstract class ScrollBarAreaResponder : ScrollBarBaseResponder
    {
        /// <summary>
        /// Return knob position.
        /// </summary>
        protected abstract float KnobLocalPosition { get; }

        /// <summary>
        /// Return normalized page ratio.
        /// </summary>
        protected abstract float PageRatio { get; }

        /// <summary>
        /// Return or set normalized scroll position.
        /// </summary>
        protected abstract float NormalizedPosition { get; set; }

        /// <summary>
        /// Return pressing event data.
        /// </summary>
        /// <param name="eventData">The pointer event data</param>
        /// <return>The position of the pressing event data</return>
        protected abstract float GetPressingLocalPosition(PointerEventData eventData);

        /// <summary>
        /// Handle pointer click event.
        /// </summary>
        /// <param name="eventData">The pointer event data</param>
        protected override void OnPointerClick(PointerEventData eventData)
        {
            // A click on the area moves the scroll position by one page towards the side of the
            // knob that was clicked.
            if (scrollBar == null) return;
            if (scrollBar.ScrollView == null) return;

            var knobLocalPosition = KnobLocalPosition;
            var pointingLocalPosition = GetPressingLocalPosition(eventData);

            /* Get older than position. In Unity, (0, 0) is at bottom left. */
            var isOlderPosition = knobLocalPosition > pointingLocalPosition;

            // Comparisons are in area-local coordinates. On the vertical axis y increases upward,
            // so a click below the knob moves by minus one page.
            var symbol = (isOlderPosition) ? -1 : 1;
            // Example: at position 0.9 with a page ratio of 0.25, clicking beyond the knob gives
            // 1.15, which is clamped to 1.
            NormalizedPosition = AdjustPosition(NormalizedPosition + PageRatio * symbol);
        }

        /// <summary>
        /// Return local position of knob as Vector3.
        /// </summary>
        /// <return>The local position of knob as Vector3.</return>
        protected Vector3 GetKnobLocalPositionVector3()
        {
            // Returns zero when a reference is missing. The knob's pivot is converted into the
            // area's local space.
            if (scrollBar == null) return Vector3.zero;
            if (scrollBar.KnobRectTransform == null) return Vector3.zero;
            if (scrollBar.AreaRectTransform == null) return Vector3.zero;
            return scrollBar.AreaRectTransform.InverseTransformPoint(scrollBar.KnobRectTransform.position);
        }
    }
}
