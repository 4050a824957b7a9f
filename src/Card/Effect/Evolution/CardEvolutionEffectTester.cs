/*
 * Starts the evolution effect scene on its own. Awake hides rootObj. Start loads the independent
 * singleton scene, initializes the scene transition manager with this scene's path, and
 * initializes the network master. It then pushes the card effect scene with an argument holding
 * two nulls, so the effect root falls back to its default cards, and finally unloads this scene.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.Effect.Evolution
{
    public class CardEvolutionEffectTester : MonoBehaviour
    {
        [SerializeField]
        private GameObject rootObj;

        private void Awake()
        {
            rootObj.SetActive(false);
        }

        private IEnumerator Start()
        {
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.Init(ScenePath.Create(gameObject.scene.name));
            NetworkMaster.Instance.Init();

            var arg = new CardEvolutionEffectArgument(null, null);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.CardEffect, NowLoadingFadeScreen.OpenNowLoadingScreen(true), arg, null, null);
            SceneManager.UnloadScene(gameObject.scene.name);
        }
    }
}
