/*
 * Entry point of the card effect scene. Start has both effect starters load, and StartScene runs
 * the Init coroutine of the starter that matches the type of the current scene argument. A
 * composition argument starts the composition effect and an evolution argument starts the
 * evolution effect. Any other value, including null, only logs an error.
 */
using Belretec.Card.Effect.Composition;
using Belretec.Card.Effect.Evolution;
using Belretec.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.Effect
{
    public class EffectSceneLoader : MonoBehaviour, ISceneStarter
    {
        [SerializeField]
        private CardCompositionEffectSceneStarter compositionStarter;
        [SerializeField]
        private CardEvolutionEffectSceneStarter evolutionStarter;

        public Scene Scene
        {
            get
            {
                return gameObject.scene;
            }
        }

        public void Start()
        {
            compositionStarter.Load();
            evolutionStarter.Load();
        }

        public void StartScene()
        {
            System.Object arg = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CurrentSceneArg;

            if (arg is CardCompositionEffectArgument)
            {
                StartCoroutine(compositionStarter.Init());
            }
            else if (arg is CardEvolutionEffectArgument)
            {
                StartCoroutine(evolutionStarter.Init());
            }
            else
            {
                Debug.LogError("unsupported type of effect scene argument");
            }
        }
    }
}
