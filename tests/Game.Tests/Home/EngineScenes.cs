using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Home
{
    /// <summary>
    /// Loads the scenes the start loads, as the title does before it reads local storage.
    /// </summary>
    internal static class EngineScenes
    {
        public static void LoadSingletons()
        {
            var path = ScenePath.IndependentSingletonMonoBehaviours;
            if (!path.GetScene().isLoaded)
            {
                SceneManager.LoadSceneAsync(path.sceneName, LoadSceneMode.Additive);
                for (var i = 0; i < 10 && !path.GetScene().isLoaded; i++)
                {
                    PlayerLoopRunner.RunFrame();
                }
            }
        }

        public static Scene Title()
        {
            var scene = ScenePath.Title.GetScene();
            return scene.isLoaded ? scene : SceneManager.CreateScene(ScenePath.Title.sceneName);
        }
    }
}
