/*
 * Tests the scene-bound singleton lookups. Three small component types declare the variants: one
 * marked for automatic creation, one that must already be placed in a scene, and one tied to the
 * singletons' own scene. Lookups by scene show that an auto-created instance is made once per
 * scene, that a placed one is found only in the scene that holds it, and that a scene which is not
 * loaded yields null. The scenes created here are unloaded in finally blocks so they do not carry
 * over into later tests that share the engine.
 */
using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Common
{
    /// <summary>
    /// Carries IAutoCreate, so a lookup in a scene that has no instance makes one there.
    /// </summary>
    public class AutoCreatedSingleton : SingletonMonoBehaviour<AutoCreatedSingleton>, IAutoCreate
    {
    }

    /// <summary>
    /// Without IAutoCreate, a lookup can only find an instance that is already present.
    /// </summary>
    public class PlacedSingleton : SingletonMonoBehaviour<PlacedSingleton>
    {
    }

    public class StartSingleton : IndependentSingletonMonoBehaviour<StartSingleton>, IAutoCreate
    {
    }

    [Collection("Engine")]
    public class SingletonTests
    {
        /// <summary>
        /// The start loads the singletons' scene; a singleton of that scene then makes itself
        /// there, once, whichever scene is active.
        /// </summary>
        [Fact]
        public void AnIndependentSingletonMakesItselfInTheSingletonsScene()
        {
            EngineScenes.LoadSingletons();

            var instance = StartSingleton.Instance;
            Assert.NotNull(instance);
            Assert.Equal(ScenePath.IndependentSingletonMonoBehaviours.GetScene(), instance.gameObject.scene);
            Assert.Same(instance, StartSingleton.Instance);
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
                // Another scene gets its own instance rather than sharing the first one.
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
                // The object is moved to the holding scene before the component is added, so the
                // instance belongs to that scene.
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
