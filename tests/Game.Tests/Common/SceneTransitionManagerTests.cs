using System;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    /// <summary>
    /// The start of the program runs through these: the singletons' scene is loaded, the
    /// SceneTransitionManager makes itself there, and scenes are pushed and popped.
    /// </summary>
    [Collection("Engine")]
    public class SceneTransitionManagerTests
    {
        [Fact]
        public void TheStartLoadsTheIndependentSceneWhereTheSceneTransitionManagerMakesItself()
        {
            SceneTransitionManager.LoadIndependentSingletonMonoBehavioursScene();
            for (var i = 0; i < 10 && !SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }

            Assert.True(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene());
            var manager = SceneTransitionManager.Instance;
            Assert.NotNull(manager);
            Assert.Equal(ScenePath.IndependentSingletonMonoBehaviours.GetScene(), manager.gameObject.scene);
            Assert.Same(manager, SceneTransitionManager.Instance);
        }

        private static void RunFramesUntil(Func<bool> condition)
        {
            for (var i = 0; i < 30 && !condition(); i++)
            {
                PlayerLoopRunner.RunFrame();
            }
        }

        /// <summary>
        /// A push loads the new scene and drops the old one; a pop brings the old one back.
        /// </summary>
        [Fact]
        public void PushingASceneReplacesTheCurrentOneAndPoppingReturnsToIt()
        {
            SceneTransitionManager.LoadIndependentSingletonMonoBehavioursScene();
            RunFramesUntil(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene);
            var first = ScenePath.Create("SceneTransitionManagerTests.First");
            var second = ScenePath.Create("SceneTransitionManagerTests.Second");
            SceneManager.SetActiveScene(SceneManager.CreateScene(first.sceneName));
            var manager = SceneTransitionManager.Instance;
            manager.Init(first);
            Assert.Equal(first, manager.CurrentScene.scenePath);
            Assert.Same(manager.CurrentScene, manager.ActiveScene);
            var loadingScreenObject = new GameObject("loading");
            var loadingScreen = loadingScreenObject.AddComponent<LoadingScreen>();
            loadingScreenObject.SetActive(false);

            manager.PushScene(second, loadingScreen, "argument");
            RunFramesUntil(() => second.GetScene().isLoaded && manager.ActiveScene == manager.CurrentScene);
            Assert.Equal(second, manager.CurrentScene.scenePath);
            Assert.True(second.GetScene().isLoaded);
            Assert.False(first.GetScene().isLoaded);
            Assert.Equal("argument", manager.GetCurrentSceneArg<string>().Get());
            Assert.Equal(second.GetScene(), SceneManager.GetActiveScene());

            // While the push still holds the loading screen a pop is refused.
            manager.PopScene(loadingScreen);
            Assert.Equal(second, manager.CurrentScene.scenePath);
            manager.CompleteAndCloseLoading();
            RunFramesUntil(() => !manager.IsTransitioning);
            manager.PopScene(loadingScreen);
            RunFramesUntil(() => first.GetScene().isLoaded && manager.ActiveScene == manager.CurrentScene);
            Assert.Equal(first, manager.CurrentScene.scenePath);
            Assert.False(second.GetScene().isLoaded);
            Assert.True(manager.GetCurrentSceneArg<string>().IsEmpty);
        }
    }
}
