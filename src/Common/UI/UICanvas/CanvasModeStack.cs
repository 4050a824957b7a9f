/*
 * One layer of canvases, kept as a list whose last entry is the top. Push and Replace hand the
 * canvas to Place, which puts it under the layer's transform, sets its render mode from the
 * layer's Mode and gives it a sorting order from its index. The three subclasses differ only in
 * Mode. RenderingOrder ranks the modes so that camera canvases come first, then camera popups,
 * then overlays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// One layer of CanvasStack. Pushed canvases are parented under the layer's object and sorted
    /// one above the other, starting from the stack's render priority.
    /// </summary>
    internal abstract class CanvasModeStack : InternalCanvasStackBase
    {
        /// <summary>
        /// The gap in sorting order between neighbouring canvases in a layer; it leaves room for
        /// orders between two canvases.
        /// </summary>
        private const int SortingOrderStep = 10;

        private readonly List<UICanvasBehaviour> canvases = new List<UICanvasBehaviour>();
        private readonly Transform parent;
        private readonly int renderPriority;

        protected CanvasModeStack(Transform parent, int renderPriority)
        {
            this.parent = parent;
            this.renderPriority = renderPriority;
        }

        protected abstract CanvasStackMode Mode { get; }

        public int Count
        {
            get { return canvases.Count; }
        }

        public bool Contains(UICanvasBehaviour canvasBehaviour)
        {
            return canvases.Contains(canvasBehaviour);
        }

        public void Push(UICanvasBehaviour canvasBehaviour)
        {
            canvases.Add(canvasBehaviour);
            // The new canvas takes the last index, so it gets the highest sorting order in the
            // layer.
            Place(canvasBehaviour, canvases.Count - 1);
        }

        /// <summary>
        /// Peek and Pop index the last entry, so on an empty layer they throw; callers check Count
        /// first. Popping leaves the other canvases' sorting orders unchanged.
        /// </summary>
        public UICanvasBehaviour Pop()
        {
            var top = Peek();
            canvases.RemoveAt(canvases.Count - 1);
            return top;
        }

        public UICanvasBehaviour Peek()
        {
            return canvases[canvases.Count - 1];
        }

        public void Replace(UICanvasBehaviour canvasBehaviour)
        {
            // The new canvas takes the top slot and its sorting order. The old canvas is only
            // dropped from the list; nothing else is done to it here.
            canvases[canvases.Count - 1] = canvasBehaviour;
            Place(canvasBehaviour, canvases.Count - 1);
        }

        /// <summary>
        /// From the top of the layer down to its bottom.
        /// </summary>
        public IEnumerator InfrontToBehindEnumerator()
        {
            // Walks by index from the last entry down, yielding the top canvas first. Callers
            // receive untyped objects and must cast them.
            for (var i = canvases.Count - 1; i >= 0; i--)
            {
                yield return canvases[i];
            }
        }

        private void Place(UICanvasBehaviour canvasBehaviour, int index)
        {
            // With worldPositionStays false, the canvas keeps its local position, rotation and
            // scale under the new parent.
            canvasBehaviour.transform.SetParent(parent, false);
            var canvas = canvasBehaviour.Canvas;
            // Overlay layers draw in screen space without a camera; both camera modes use
            // ScreenSpaceCamera.
            canvas.renderMode = Mode == CanvasStackMode.OverlayMode ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
            // Each priority owns a band of 1000. For example, priority 2 gives 2010 at index 0 and
            // 2040 at index 3. Indices 0 to 99 stay below 3010, the order of the first canvas at
            // priority 3.
            canvas.sortingOrder = (renderPriority * 1000) + ((index + 1) * SortingOrderStep);
        }
    }

    internal class CameraModeStack : CanvasModeStack
    {
        public CameraModeStack(Transform parent, int renderPriority) : base(parent, renderPriority)
        {
        }

        protected override CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraMode; }
        }
    }

    internal class CameraModePopupStack : CanvasModeStack
    {
        public CameraModePopupStack(Transform parent, int renderPriority) : base(parent, renderPriority)
        {
        }

        protected override CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraModePopup; }
        }
    }

    internal class OverlayModeStack : CanvasModeStack
    {
        public OverlayModeStack(Transform parent, int renderPriority) : base(parent, renderPriority)
        {
        }

        protected override CanvasStackMode Mode
        {
            get { return CanvasStackMode.OverlayMode; }
        }
    }

    public static class CanvasStackModeExtensions
    {
        /// <summary>
        /// Camera canvases draw first, then camera popups, then overlays on top.
        /// </summary>
        public static int RenderingOrder(this CanvasStackMode mode)
        {
            // OverlayMode, and any value not listed, falls to the default case and ranks highest,
            // at 2.
            switch (mode)
            {
                case CanvasStackMode.CameraMode:
                    return 0;
                case CanvasStackMode.CameraModePopup:
                    return 1;
                default:
                    return 2;
            }
        }
    }
}
