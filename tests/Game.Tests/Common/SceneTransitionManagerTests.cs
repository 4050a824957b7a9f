using System;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    /// <summary>
    /// The start of the program runs through this: the singletons' scene is loaded and the
    /// SceneTransitionManager makes itself there.
    /// </summary>
    [Collection("Engine")]
    public class SceneTransitionManagerTests
    {
        [Fact]
        public void TheStartLoadsTheIndependentSceneWhereTheSceneTransitionManagerMakesItself()
        {
            SceneTransitionManager.LoadIndependentSingletonMonoBehavioursScene();
            EngineScenes.RunUntil(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene);

            Assert.True(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene());
            var manager = SceneTransitionManager.Instance;
            Assert.NotNull(manager);
            Assert.Equal(ScenePath.IndependentSingletonMonoBehaviours.GetScene(), manager.gameObject.scene);
            Assert.Same(manager, SceneTransitionManager.Instance);
        }
    }
}
