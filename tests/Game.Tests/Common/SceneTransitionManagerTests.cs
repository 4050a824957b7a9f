/*
 * Runs the engine's startup path and the scene-scoped coroutine runner against a live player loop,
 * advancing frames until a condition holds.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI;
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
            // Loading does not finish within the call, so frames are run until the check reports
            // the scene loaded before the instance is looked up.
            EngineScenes.RunUntil(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene);

            Assert.True(SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene());
            var manager = SceneTransitionManager.Instance;
            Assert.NotNull(manager);
            Assert.Equal(ScenePath.IndependentSingletonMonoBehaviours.GetScene(), manager.gameObject.scene);
            // A second lookup returns the same object, so the instance is made only once.
            Assert.Same(manager, SceneTransitionManager.Instance);
        }

        [Fact]
        public void ASceneCoroutineStopsBeforeTheNextSceneLoads()
        {
            EngineScenes.LoadSingletons();
            var steps = 0;
            IEnumerator Count()
            {
                while (true)
                {
                    steps++;
                    yield return null;
                }
            }
            CoroutineRunner.Instance.SafeStartSceneCoroutine(Count());
            // Waits until the coroutine has stepped more than once, so it is known to be running
            // across frames.
            EngineScenes.RunUntil(() => steps > 1);

            // Calls the before-load handler directly with null arguments instead of loading a
            // scene; the two frames that follow show that the counter no longer advances.
            CoroutineRunner.Instance.OnBeforeSceneLoadEvent(null, null);
            var stoppedAt = steps;
            PlayerLoopRunner.RunFrame();
            PlayerLoopRunner.RunFrame();
            Assert.Equal(stoppedAt, steps);
        }
    }
}
