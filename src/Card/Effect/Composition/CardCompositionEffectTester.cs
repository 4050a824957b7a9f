/*
 * Starts the composition effect scene on its own. Awake hides rootObj. Start loads the independent
 * singleton scene, initializes the scene transition manager with this scene's path, and
 * initializes the network master. It then pushes the card effect scene with an all-null argument,
 * so the effect root uses its default cards, and finally unloads this scene.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionEffectTester : MonoBehaviour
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

            var arg = new CardCompositionEffectArgument(null, null, null);
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.CardEffect, NowLoadingFadeScreen.OpenNowLoadingScreen(true), arg, null, null);
            SceneManager.UnloadScene(gameObject.scene.name);
        }
    }
}
