/*
 * Pauses its own scene by deactivating every root GameObject in it except the one holding this
 * component. RestartScene reactivates them and then runs the callback saved by PauseScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home
{
    public class SceneRestarterByActive : MonoBehaviour, ISceneRestarter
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
            // The host object stays active, so this component can still receive RestartScene.
            GetRootGameObjectsInSceneWithoutSelf().ToList().ForEach((obj) => obj.SetActive(false));
        }

        public void RestartScene()
        {
            GetRootGameObjectsInSceneWithoutSelf().ToList().ForEach((obj) => obj.SetActive(true));
            // Runs the callback saved by the last PauseScene; a second pause replaces the earlier
            // callback.
            onRestart.SafeCall();
        }

        private IEnumerable<GameObject> GetRootGameObjectsInSceneWithoutSelf()
        {
            // FindObjectsOfTypeAll also returns inactive objects, which lets RestartScene find the
            // roots it deactivated. The scene filter drops assets and objects in other scenes.
            return Resources.FindObjectsOfTypeAll<GameObject>().Where((obj) =>
                obj.transform.parent == null && obj.scene == gameObject.scene && obj != gameObject);
        }
    }
}
