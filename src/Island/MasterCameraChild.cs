using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// A part of the CameraDirector that moves the master camera.
    /// </summary>
    public abstract class MasterCameraChild : MonoBehaviour
    {
        /// <summary>
        /// The point on the island plate seen at a screen position.
        /// </summary>
        protected Vector3 ScreenToCoordinateOnPlate(Vector2 screenPosition)
        {
            return CameraDirector.Instance.ScreenToCoordinateOnPlate(screenPosition, 0f);
        }
    }
}
