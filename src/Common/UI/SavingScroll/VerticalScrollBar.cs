using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// The knob height is proportional to the view height over the content height, with a minimum
    /// height.
    /// </summary>
    public class VerticalScrollBar : ScrollBar
    {
        /// <summary>Public variables.</summary>
        public float minimumKnobHeight = 192.0f;

        /// <summary>
        /// Update the size of the knob.
        /// </summary>
        /// <param name="contentRect">Rect of content.</param>
        /// <param name="viewRect">Rect of view.</param>
        protected override void OnUpdateContentSize(Rect contentRect, Rect viewRect)
        {
            // Example: with a view 400 tall, content 4000 tall and an area 1000 tall, the ratio
            // gives 100, so the knob is raised to 192. If the content fits, the knob fills the
            // whole area.
            var knobHeight = (viewRect.height >= contentRect.height) ? areaRectTransform.rect.height : Mathf.Max(viewRect.height / contentRect.height * areaRectTransform.rect.height, minimumKnobHeight);
           knobRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, knobHeight);
        }

        /// <summary>
        /// Update the position of the knob.
        /// </summary>
        /// <param name="horizontalPosition">The value of the horizontal position.</param>
        /// <param name="verticalPosition">The value of the vertical position.</param>
        protected override void OnUpdatePosition(float horizontalPosition, float verticalPosition)
        {
            // Position 0 places the knob at the bottom and 1 at the top, for example -400 and +400
            // for an area of 1000 with a knob of 200.
            var knobPosition = (areaRectTransform.rect.height - knobRectTransform.rect.height) * (AdjustPosition(verticalPosition) - 0.5f);
            knobRectTransform.anchoredPosition = new Vector2(knobRectTransform.anchoredPosition.x, knobPosition);
        }
    }
}
