using UnityEngine;

namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// A canvas that CanvasStack opens and closes. The stack tells it when it opens, closes, goes
    /// behind another canvas of its layer or comes back in front, and hands it the back key and
    /// clicks on the modal panel.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class UICanvasBehaviour : MonoBehaviour
    {
        private Canvas canvasComponent;

        public Canvas Canvas
        {
            get
            {
                if (canvasComponent == null)
                {
                    canvasComponent = GetComponent<Canvas>();
                }
                return canvasComponent;
            }
        }

        /// <summary>
        /// The same canvas as Canvas.
        /// </summary>
        public Canvas canvas
        {
            get { return Canvas; }
        }

        /// <summary>
        /// A prefab canvas is a new instance on each open and is destroyed on close; any other is
        /// a scene object that is only deactivated.
        /// </summary>
        public virtual bool IsPrefab
        {
            get { return false; }
        }

        /// <summary>
        /// A modal canvas gets the modal panel drawn under it.
        /// </summary>
        public virtual bool IsModal
        {
            get { return false; }
        }

        public virtual bool Has3dObject
        {
            get { return false; }
        }

        public virtual CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraMode; }
        }

        public virtual void OnCanvasOpen()
        {
            gameObject.SetActive(true);
        }

        public virtual void OnCanvasClose()
        {
        }

        public virtual void OnCanvasBehind()
        {
        }

        public virtual void OnCanvasInfront()
        {
        }

        public virtual void OnModalClick()
        {
        }

        /// <summary>
        /// True asks the stack to close this canvas on the back key.
        /// </summary>
        public virtual bool OnSystemBack()
        {
            return true;
        }

        /// <summary>
        /// The back key during a scene transition closes nothing unless a canvas says so.
        /// </summary>
        public virtual bool OnSystemBackInSceneTransitioning()
        {
            return false;
        }

        /// <summary>
        /// Closes this canvas on the stack of its own scene; false when it is not the top of its
        /// layer.
        /// </summary>
        public virtual bool CloseCanvas()
        {
            var stack = CanvasStack.GetInstance(gameObject.scene);
            return stack != null && stack.CloseCanvas(this);
        }
    }
}
