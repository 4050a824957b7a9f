/*
 * Zooms and rotates the master camera from pinch and swirl gestures and pulls the orthographic
 * size back into range. The zoom is stored as CameraDirector's orthographic size. PinchBack clamps
 * that size at once to a hard range and, when no multi-touch input is active, eases it toward a
 * narrower soft range. PinchSwirl applies each gesture in a set by shifting the camera so the
 * gesture's reference point acts as the pivot.
 */
using UnityEngine;
using Belretec.Common.UI.Input.Multi;

namespace Belretec.Island
{
    public class MasterCameraPinchSwirl : MasterCameraChild
    {
        // [Caution] 当たり判定が正しく機能しなくなるため、接続先の仕様が変わると変更が必要。
        private const float PinchOrthographicHardLimitMin = 2.0f;
        private const float PinchOrthographicHardLimitMax = 12.0f;

        /// <summary>
        /// Soft range that the size is eased back into once touch input ends; it lies inside the
        /// hard range.
        /// </summary>
        private const float PinchOrthographicSoftLimitMin = 3.0f;
        private const float PinchOrthographicSoftLimitMax = 8.0f;

        private const float InitialOrthographicRatio = 1.25f;

        public void SetInitialOrthographicSize(CameraDirector.InitialCameraParameter parameter)
        {
            // Example: a fill-screen size of 4 gives 5, while a fill size of 8 gives 10, which is
            // clamped down to 8.
            var orthographicSize = parameter.OrthographicSizeWhenFillAllScreen * InitialOrthographicRatio;
            orthographicSize = Mathf.Max(orthographicSize, PinchOrthographicSoftLimitMin);
            orthographicSize = Mathf.Min(orthographicSize, PinchOrthographicSoftLimitMax);

            CameraDirector.Instance.OrthographicSize = orthographicSize;
        }

        public void PinchBack()
        {
            PinchBackHardLimit();

            if (MultiTouchProcessor.Instance != null &&
                MultiTouchProcessor.Instance.IsInputing)
            {
                return;
            }

            PinchBackSoftLimit();
        }
        void PinchBackHardLimit()
        {
            var orthographicSize = CameraDirector.Instance.OrthographicSize;
            if (orthographicSize < PinchOrthographicHardLimitMin)
            {
                CameraDirector.Instance.OrthographicSize = PinchOrthographicHardLimitMin;
            }
            else if (orthographicSize > PinchOrthographicHardLimitMax)
            {
                CameraDirector.Instance.OrthographicSize = PinchOrthographicHardLimitMax;
            }
        }
        void PinchBackSoftLimit()
        {
            var pinchRatio = CameraDirector.Instance.OrthographicSize;

            if (pinchRatio < PinchOrthographicSoftLimitMin)
            {
                ApproachOrthographicSize(PinchOrthographicSoftLimitMin);
            }
            else if (pinchRatio > PinchOrthographicSoftLimitMax)
            {
                ApproachOrthographicSize(PinchOrthographicSoftLimitMax);
            }
        }

        /// <summary>
        /// Moves to the geometric mean of the current size and the limit, so repeated calls
        /// converge without overshooting. Example: 12 toward 8 gives about 9.80, then about 8.85.
        /// </summary>
        void ApproachOrthographicSize(float destination)
        {
            CameraDirector.Instance.OrthographicSize = Mathf.Sqrt(CameraDirector.Instance.OrthographicSize * destination);
        }

        public void PinchSwirl(PinchSwirlSet eventSet)
        {
            // Each entry gets the exponent 2 / count: 1 for two entries, 0.5 for four.
            var coefficient = 2.0f / eventSet.PinchSwirls.Count;
            eventSet.PinchSwirls.ForEach(pinchSwirl => {
                Pinch(pinchSwirl, coefficient);
                Swirl(pinchSwirl, coefficient);
            });
        }
        void Pinch(PinchSwirl pinchSwirl, float coefficient)
        {
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            var pinchRatio = pinchSwirl.PinchRatio;
            if (coefficient != 1)
            {
                pinchRatio = Mathf.Pow(pinchRatio, coefficient);
            }

            // The offset from screen center to the reference position is added before the size
            // change, then measured again and subtracted after it, so the zoom pivots on the
            // reference position rather than the screen center.
            CameraDirector.Instance.CameraPosition += ScreenToCoordinateOnPlate(pinchSwirl.ReferencePosition) - ScreenToCoordinateOnPlate(center);
            // Dividing by the ratio means a ratio above 1 shrinks the orthographic size and zooms
            // in.
            CameraDirector.Instance.OrthographicSize /= pinchRatio;
            CameraDirector.Instance.CameraPosition -= ScreenToCoordinateOnPlate(pinchSwirl.ReferencePosition) - ScreenToCoordinateOnPlate(center);
        }
        void Swirl(PinchSwirl pinchSwirl, float coefficient)
        {
            var center = new Vector2(Screen.width / 2, Screen.height / 2);
            var pinchRadian = pinchSwirl.SwirlRadian * coefficient;
            var pinchDegree = pinchSwirl.SwirlDegree * coefficient;

            CameraDirector.Instance.CameraPosition += ScreenToCoordinateOnPlate(pinchSwirl.ReferencePosition) - ScreenToCoordinateOnPlate(center);

            var plate = ScreenToCoordinateOnPlate(center);
            var plateToCameraVector = CameraDirector.Instance.CameraPosition - plate;
            var cos = Mathf.Cos(pinchRadian);
            var sin = Mathf.Sin(pinchRadian);
            // Rotates the plate-to-camera vector about the vertical axis through the plate point
            // under screen center, keeping y. The camera yaw is then turned by the same scaled
            // angle in degrees.
            var swirledPlateToCameraVector = new Vector3(plateToCameraVector.x * cos - plateToCameraVector.z * sin,
                plateToCameraVector.y,
                plateToCameraVector.x * sin + plateToCameraVector.z * cos);
            CameraDirector.Instance.CameraPosition = swirledPlateToCameraVector + plate;
            CameraDirector.Instance.CameraRotation = Quaternion.Euler(CameraDirector.Instance.CameraRotation.eulerAngles + new Vector3(0, -pinchDegree, 0));

            CameraDirector.Instance.CameraPosition -= ScreenToCoordinateOnPlate(pinchSwirl.ReferencePosition) - ScreenToCoordinateOnPlate(center);
        }
    }
}
