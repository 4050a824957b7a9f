using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
    /// <summary>
    /// The knob width is proportional to how much of the content the view shows, with a minimum
    /// width.
    /// </summary>
    public class HorizontalScrollBar : ScrollBar
    {
        /// <summary>Public variables.</summary>
        public float minimumKnobWidth = 192.0f;
        
        /// <summary>
        /// Update the size of the knob.
        /// </summary>
        /// <param name="contentRect">Rect of content.</param>
        /// <param name="viewRect">Rect of view.</param>
        protected override void OnUpdateContentSize(Rect contentRect, Rect viewRect)
        {
            // Example: with a view 500 wide, content 2000 wide and an area 800 wide, the result is
            // 200, which is at least 192. If the content fits in the view, the knob fills the
            // whole area.
            var knobWidth = (viewRect.width >= contentRect.width) ? areaRectTransform.rect.width : Mathf.Max(viewRect.width / contentRect.width * areaRectTransform.rect.width, minimumKnobWidth);
           knobRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, knobWidth);
        }

        /// <summary>
        /// Update the position of the knob.
        /// </summary>
        /// <param name="horizontalPosition">The value of the horizontal position.</param>
        /// <param name="verticalPosition">The value of the vertical position.</param>
        protected override void OnUpdatePosition(float horizontalPosition, float verticalPosition)
        {
            // The knob is centre-anchored. Position 0 puts it at minus half the free space and 1
            // at plus half; for example, with an area of 800 and a knob of 200, position 0 gives
            // -300.
            var knobPosition = (areaRectTransform.rect.width - knobRectTransform.rect.width) * (AdjustPosition(horizontalPosition) - 0.5f);
            knobRectTransform.anchoredPosition = new Vector2(knobPosition, knobRectTransform.anchoredPosition.y);
        }
    }
}
