/*
 * Base class for UI that tracks an object in the 3D world. In each LateUpdate, while its canvas is
 * enabled, it projects the followed transform through the master camera and places the rect
 * transform at that spot in canvas units. Subclasses choose the target with SetFollowingTransform
 * and give an offset through correctionPosition.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    public abstract class FollowingUI : MonoBehaviour
    {
        [SerializeField]
        Canvas canvas = default;
        [SerializeField]
        CanvasScaler canvasScaler = default;

        Vector2 canvasSize = default;
        Transform followedTransform = default;

        public RectTransform followingRectTransform = default;

        protected abstract Vector2 correctionPosition
        {
            get;
        }

        protected virtual void Start()
        {
            if (canvas == null)
            {
                canvas = transform.GetComponent<Canvas>();
            }

            if (canvasScaler == null)
            {
                canvasScaler = transform.GetComponent<CanvasScaler>();
            }

            // The canvas size is read only once here, so a later change to the canvas size is not
            // picked up.
            canvasSize = canvasScaler.GetCanvasSize();
        }

        protected virtual void LateUpdate()
        {
            if (!canvas.enabled)
            {
                return;
            }
            Follow();
        }

        void Follow()
        {
            if (followedTransform == null)
            {
                return;
            }

            Vector3 pos = OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.MasterCamera.WorldToScreenPoint(followedTransform.position);
            // Screen pixels are scaled to canvas units, then shifted so the canvas center is the
            // origin. For example, with a 1080x1920 canvas on a 540x960 screen, point (270,480)
            // scales to (540,960) and becomes (0,0), plus the correction.
            Vector2 result = new Vector2(pos.x * canvasSize.x / Screen.width, pos.y * canvasSize.y / Screen.height) - (canvasSize / 2) + correctionPosition;
            followingRectTransform.anchoredPosition = result;
        }

        protected void SetFollowingTransform(Transform followingTransform)
        {
            followedTransform = followingTransform;
            Follow();
        }

        public virtual void Show()
        {
            canvas.enabled = true; 
        }

        public virtual void Hide()
        {
            canvas.enabled = false; 
        }

    }
}
