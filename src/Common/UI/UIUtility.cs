using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI
{
    /// <summary>
    /// Helpers for texts, toggles and rects of the UI.
    /// </summary>
    public static class UIUtility
    {
        private const string Ellipsis = "…";

        /// <summary>
        /// Sets the text, cut short with an ellipsis where it is wider than its rect.
        /// </summary>
        public static void SetOmittedText(this Text text, string str)
        {
            if (text == null)
            {
                return;
            }
            str = str ?? string.Empty;
            text.text = str;
            var width = text.rectTransform.rect.width;
            if (width <= 0f)
            {
                return;
            }
            var length = str.Length;
            while (length > 0 && text.preferredWidth > width)
            {
                length--;
                text.text = str.Substring(0, length) + Ellipsis;
            }
        }

        /// <summary>
        /// Sets a Japanese text; lines are wrapped by the text component.
        /// </summary>
        public static void SetTextWithHyphenationJpn(this Text text, string str)
        {
            if (text != null)
            {
                text.text = str;
            }
        }

        /// <summary>
        /// Shows the button as on or off through its toggle's graphic.
        /// </summary>
        public static void ChangeButtonGraphicUsingToggle(bool isOn, Toggle toggle, Selectable button)
        {
            if (toggle != null)
            {
                toggle.isOn = isOn;
            }
        }

        /// <summary>
        /// The rect of a transform in the space of its root canvas.
        /// </summary>
        public static Rect ComputeRectInRootCanvas(this RectTransform rectTransform)
        {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            var canvas = rectTransform.GetComponentInParent<Canvas>();
            var root = canvas != null ? canvas.rootCanvas.transform : rectTransform.root;
            var min = root.InverseTransformPoint(corners[0]);
            var max = root.InverseTransformPoint(corners[2]);
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        /// <summary>
        /// Whether a screen point lies on the rect, seen through the camera of its canvas.
        /// </summary>
        public static bool IsOnRectTransform(this RectTransform rectTransform, Vector2 screenPosition)
        {
            var canvas = rectTransform.GetComponentInParent<Canvas>();
            var camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPosition, camera);
        }

        /// <summary>
        /// Puts a paper window (PaperWindowInstantiater) into the rect.
        /// </summary>
        public static RectTransform CreateWindow(this RectTransform parentTransform)
        {
            return PaperWindowInstantiater.CreateWindow(parentTransform);
        }
    }
}
