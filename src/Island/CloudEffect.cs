/*
 * Places, scales and drifts one cloud. Init(Vector2) picks a random altitude between -8 and -4 and
 * puts the cloud where the screen point meets that altitude. Higher altitude values give both a
 * larger radius and a faster drift. MoveEffect then adds the fixed wind step on each call.
 */
namespace Belretec.Island
{
    using UnityEngine;
    using Belretec.Common;

    public class CloudEffect : MonoBehaviour
    {
        private const float CloudAltitudeMin = -8f;
        private const float CloudAltitudeMax = -4f;
        private const float CloudRadiusMin = 2.2f;
        private const float CloudRadiusMax = 3.0f;

        private const float CloudRadiusBaseSize = 3.0f;

        private Vector3 windPower;

        private Camera CloudCamera
        {
            get
            {
                return OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.MasterCamera;
            }
        }

        /// <summary>
        /// Wind moves clouds diagonally along +x and +z by a fixed amount on each call.
        /// </summary>
        private static readonly Vector3 WindPowerMax = (Vector3.right + Vector3.forward) * 1f / 32;
        private static readonly Vector3 WindPowerMin = (Vector3.right + Vector3.forward) * 1f / 128;

        /// <summary>
        /// Only sets the scale. The position is not moved here, and windPower is not assigned, so
        /// the cloud keeps whatever wind step it already has.
        /// </summary>
        public void Init(float cloudRadius)
        {
            transform.localScale = Vector3.one * cloudRadius / CloudRadiusBaseSize;
        }

        public void Init(Vector2 screenPosition)
        {
            float cloudAltitude = UnityEngine.Random.Range(CloudAltitudeMin, CloudAltitudeMax);

            Vector3 position = OneSceneSingletonMonoBehaviour<CameraDirector>.Instance.ScreenToCoordinateOnPlate(screenPosition, cloudAltitude);
            // Altitude is mapped linearly onto the radius range. For example, -6 is halfway,
            // giving a radius of 2.6 and a scale of 2.6/3 ≈ 0.87.
            float cloudRadius = (cloudAltitude - CloudAltitudeMin) / (CloudAltitudeMax - CloudAltitudeMin) * (CloudRadiusMax - CloudRadiusMin) + CloudRadiusMin;

            transform.position = position;
            transform.localScale = Vector3.one * cloudRadius / CloudRadiusBaseSize;

            // The same linear mapping is applied to the wind. At -6 each axis moves about 0.0195
            // per call, halfway between 1/128 and 1/32.
            windPower = (cloudAltitude - CloudAltitudeMin) * (WindPowerMax - WindPowerMin) / (CloudAltitudeMax - CloudAltitudeMin) + WindPowerMin;
        }

        public Vector2 ComputeScreenPosition()
        {
            return CloudCamera.WorldToScreenPoint(transform.position);
        }

        public void MoveEffect()
        {
            transform.position += windPower;
        }
    }
}
