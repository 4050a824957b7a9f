using UnityEngine.EventSystems;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// Horizontal or vertical knob responder.
    /// </summary>
    public abstract class ScrollBarKnobResponder : ScrollBarBaseResponder
    {
        /// <summary>
        /// Return pressing event data.
        /// </summary>
        /// <param name="eventData">The pointer event data</param>
        /// <return>The position of the pressing event data</return>
        protected abstract float GetPressingLocalPosition(PointerEventData eventData);

        /// <summary>
        /// Return or set normalized scroll position.
        /// </summary>
        protected abstract float NormalizedPosition { get; set; }

        /// <summary>
        /// Return the size of scroll bar area.
        /// </summary>
        protected abstract float ScrollBarAreaSize { get; }

        /// <summary>
        /// Return the size of scroll bar knob.
        /// </summary>
        protected abstract float ScrollBarKnobSize { get; }

        /// <summary>
        /// The value of pointer down position in pressing event data.
        /// </summary>
        float pointerDownPosition;

        /// <summary>
        /// The value of pointer down position in normalized pressing event data.
        /// </summary>
        float pointerDownNormalizedPosition;

        /// <summary>
        /// Handle pointer down event.
        /// </summary>
        /// <param name="eventData">The pointer event data</param>
        protected override void OnPointerDown(PointerEventData eventData)
        {
            // Records the pointer and scroll position at press time. The drag is then measured
            // from these values, so moves do not accumulate error.
            if (scrollBar == null) return;
            if (scrollBar.ScrollView == null) return;

            pointerDownPosition = GetPressingLocalPosition(eventData);
            pointerDownNormalizedPosition = NormalizedPosition;
        }

        /// <summary>
        /// Handle drag event.
        /// </summary>
        /// <param name="eventData">The pointer event data</param>
        protected override void OnDrag(PointerEventData eventData)
        {
            // A drag before any pointer down uses the default values of 0.
            if (scrollBar == null) return;
            if (scrollBar.ScrollView == null || scrollBar.KnobRectTransform == null || scrollBar.AreaRectTransform == null) return;

            var pointingPosition = GetPressingLocalPosition(eventData);
            var movingDistance = pointingPosition - pointerDownPosition;
            // Only the free space, area minus knob, maps to the full range from 0 to 1.
            var knobMovableMaximumSize = ScrollBarAreaSize - ScrollBarKnobSize;
            // Example: with an area of 800 and a knob of 200, dragging 150 from position 0.2 gives
            // 0.2 + 150/600 = 0.45. A knob as large as the area divides by zero.
            var newPosition = pointerDownNormalizedPosition + movingDistance / knobMovableMaximumSize;

            /* Avoid over dragging. */
            newPosition = AdjustPosition(newPosition);
            NormalizedPosition = newPosition;
        }
    }
}
