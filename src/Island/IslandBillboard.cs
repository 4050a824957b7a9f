using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// Keeps a tile's billboard part turned the same way as the island camera, so it always faces
    /// the player.
    /// </summary>
    public class IslandBillboard : MonoBehaviour
    {
        private void LateUpdate()
        {
            var cameraDirector = CameraDirector.Instance;
            if (cameraDirector == null)
            {
                return;
            }
            transform.rotation = cameraDirector.MasterCamera.transform.rotation;
        }
    }
}
