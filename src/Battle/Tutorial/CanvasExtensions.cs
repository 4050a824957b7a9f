using UnityEngine;

namespace Belretec.Battle.Tutorial
{
    public static class CanvasExtensions
    {
        /// <summary>
        /// Where a world position shows on the canvas, in the canvas's local coordinates, seen
        /// through the canvas's camera (the main camera when it has none).
        /// </summary>
        public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPosition)
        {
            var camera = canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            var screenPoint = RectTransformUtility.WorldToScreenPoint(camera, worldPosition);
            var uiCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : camera;
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)canvas.transform, screenPoint, uiCamera, out localPoint);
            return localPoint;
        }
    }
}
