using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    public class AutoCreatedSingleton : SingletonMonoBehaviour<AutoCreatedSingleton>, IAutoCreate
    {
    }

    public class PlacedSingleton : SingletonMonoBehaviour<PlacedSingleton>
    {
    }

    [Collection("Engine")]
    public class SingletonTests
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

            manager.Init(ScenePath.Title);
            Assert.Equal(ScenePath.Title, manager.CurrentScene.scenePath);
            Assert.Same(manager.CurrentScene, manager.ActiveScene);
        }

        [Fact]
        public void AnAutoCreatedSingletonIsMadeOncePerScene()
        {
            var scene = SceneManager.CreateScene("SingletonTests.AutoCreated");
            var other = SceneManager.CreateScene("SingletonTests.AutoCreatedOther");
            try
            {
                var first = SingletonMonoBehaviour<AutoCreatedSingleton>.GetInstance(scene);
                Assert.NotNull(first);
                Assert.Equal(scene, first.gameObject.scene);
                Assert.Same(first, SingletonMonoBehaviour<AutoCreatedSingleton>.GetInstance(scene));
                Assert.NotSame(first, SingletonMonoBehaviour<AutoCreatedSingleton>.GetInstance(other));
            }
            finally
            {
                SceneManager.UnloadScene(scene);
                SceneManager.UnloadScene(other);
            }
        }

        [Fact]
        public void ASingletonWithoutAutoCreateIsOnlyFoundInTheSceneThatHoldsIt()
        {
            var empty = SceneManager.CreateScene("SingletonTests.Empty");
            var holding = SceneManager.CreateScene("SingletonTests.Holding");
            try
            {
                var gameObject = new GameObject("placed");
                SceneManager.MoveGameObjectToScene(gameObject, holding);
                var placed = gameObject.AddComponent<PlacedSingleton>();

                Assert.Null(SingletonMonoBehaviour<PlacedSingleton>.GetInstance(empty));
                Assert.Same(placed, SingletonMonoBehaviour<PlacedSingleton>.GetInstance(holding));
            }
            finally
            {
                SceneManager.UnloadScene(empty);
                SceneManager.UnloadScene(holding);
            }
        }

        [Fact]
        public void ASceneThatIsNotLoadedHasNoInstance()
        {
            Assert.Null(SingletonMonoBehaviour<AutoCreatedSingleton>.GetInstance(ScenePath.Create("SingletonTests.NeverLoaded")));
        }
    }
}
