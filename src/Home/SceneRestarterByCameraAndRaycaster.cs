/*
 * Pauses its own scene without deactivating objects: it disables the scene's cameras so nothing
 * renders, and its raycasters so no input reaches it. Scripts in the scene keep running.
 * RestartScene re-enables both and then runs the callback saved by PauseScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Belretec.Home
{
    public class SceneRestarterByCameraAndRaycaster : MonoBehaviour, ISceneRestarter
    {
        Action onRestart;

        public Scene Scene
        {
            get
            {
                return gameObject.scene;
            }
        }

        public void PauseScene(Action onRestart)
        {
            this.onRestart = onRestart;
            // Cameras are disabled before raycasters; restarting enables them in the same order.
            this.GetCamerasInScene().ToList().ForEach((c) => c.enabled = false);
            this.GetRaycastersInScene().ToList().ForEach((r) => r.enabled = false);
        }

        public void RestartScene()
        {
            this.GetCamerasInScene().ToList().ForEach((c) => c.enabled = true);
            this.GetRaycastersInScene().ToList().ForEach((r) => r.enabled = true);
            // Runs the callback from the last PauseScene; a second pause replaces the earlier
            // callback.
            onRestart.SafeCall();
        }

        private IEnumerable<Camera> GetCamerasInScene()
        {
            // FindObjectsOfType searches every loaded scene, so the result is filtered to the
            // scene this component is in.
            return FindObjectsOfType<Camera>().Where((camera) => camera.gameObject.scene == gameObject.scene);
        }

        private IEnumerable<BaseRaycaster> GetRaycastersInScene()
        {
            return FindObjectsOfType<BaseRaycaster>().Where((raycaster) => raycaster.gameObject.scene == gameObject.scene);
        }
    }
}
