using System;
using System.Collections;
using System.Linq;
using Belretec.Common.UI.Input.Multi;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// Moves the island's master camera: swipes pan it, pinches zoom and turn it, and each frame
    /// it is drawn back toward the island. At the start the island is put in the middle of the
    /// screen.
    /// </summary>
    public class CameraDirector : IslandDirector<CameraDirector>
    {
        /// <summary>
        /// Where the island is on screen, and the orthographic size at which it fills the screen.
        /// </summary>
        public class InitialCameraParameter
        {
            public Vector2 CurrentIslandCenterOnScreen { get; private set; }
            public float OrthographicSizeWhenFillAllScreen { get; private set; }

            public InitialCameraParameter(Vector2 currentIslandCenterOnScreen, float orthographicSizeWhenFillAllScreen)
            {
                CurrentIslandCenterOnScreen = currentIslandCenterOnScreen;
                OrthographicSizeWhenFillAllScreen = orthographicSizeWhenFillAllScreen;
            }
        }

        [SerializeField]
        private Camera masterCamera;

        private MasterCameraSwipe swipe;
        private MasterCameraPinchSwirl pinchSwirl;
        private int immovableFrameCount;

        public Camera MasterCamera
        {
            get { return masterCamera; }
        }

        /// <summary>
        /// Told the new position and how far the camera moved.
        /// </summary>
        public event Action<Vector3, Vector3> CameraPositionChanged;

        public Vector3 CameraPosition
        {
            get { return masterCamera.transform.position; }
            set
            {
                var delta = value - masterCamera.transform.position;
                masterCamera.transform.position = value;
                if (CameraPositionChanged != null)
                {
                    CameraPositionChanged(value, delta);
                }
            }
        }

        public Quaternion CameraRotation
        {
            get { return masterCamera.transform.rotation; }
            set { masterCamera.transform.rotation = value; }
        }

        public float OrthographicSize
        {
            get { return masterCamera.orthographicSize; }
            set { masterCamera.orthographicSize = value; }
        }

        /// <summary>
        /// Swipes and pinches are ignored for this many frames.
        /// </summary>
        public void SetImmovableFrameCount(int frameCount)
        {
            immovableFrameCount = frameCount;
        }

        public void Swipe(SwipeSet eventSet)
        {
            if (immovableFrameCount > 0)
            {
                return;
            }
            swipe.Swipe(eventSet);
        }

        public void PinchSwirl(PinchSwirlSet eventSet)
        {
            if (immovableFrameCount > 0)
            {
                return;
            }
            pinchSwirl.PinchSwirl(eventSet);
        }

        /// <summary>
        /// Where the ray through a screen position meets the plane at the given height.
        /// </summary>
        public Vector3 ScreenToCoordinateOnPlate(Vector2 screenPosition, float plateHeight)
        {
            var ray = masterCamera.ScreenPointToRay(screenPosition);
            if (Mathf.Abs(ray.direction.y) < 1e-6f)
            {
                return ray.origin;
            }
            var distance = (plateHeight - ray.origin.y) / ray.direction.y;
            return ray.origin + ray.direction * distance;
        }

        protected override IEnumerator DoLateStart()
        {
            swipe = GetComponentInChildren<MasterCameraSwipe>();
            pinchSwirl = GetComponentInChildren<MasterCameraPinchSwirl>();
            var parameter = ComputeInitialCameraParameter();
            if (parameter != null)
            {
                pinchSwirl.SetInitialOrthographicSize(parameter);
                swipe.SetInitialCenterPosition(ComputeInitialCameraParameter());
            }
            yield break;
        }

        /// <summary>
        /// Null while no area can be placed on.
        /// </summary>
        private InitialCameraParameter ComputeInitialCameraParameter()
        {
            var points = IslandUtility.PlacableArea
                .Select(coordinates => (Vector2)masterCamera.WorldToScreenPoint(coordinates.WorldPosition))
                .ToList();
            if (points.Count == 0)
            {
                return null;
            }
            var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
            var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
            var ratio = Mathf.Max((max.x - min.x) / Screen.width, (max.y - min.y) / Screen.height);
            return new InitialCameraParameter((min + max) / 2f, OrthographicSize * ratio);
        }

        protected override void DoUpdateWhenStarted()
        {
            if (immovableFrameCount > 0)
            {
                immovableFrameCount--;
            }
            swipe.SwipeOnScreenEnd();
            swipe.SwipeBack();
            pinchSwirl.PinchBack();
        }

        protected override void DoOnDestroy()
        {
        }

        protected override void AddEventHandlers()
        {
        }

        protected override void RemoveEventHandlers()
        {
        }
    }
}
