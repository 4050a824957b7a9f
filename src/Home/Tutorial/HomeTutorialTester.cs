/*
 * Test entry point that starts the composition tutorial directly. It loads the singleton scene,
 * initializes the scene transition manager with this scene, writes the chosen first captain and
 * the ActionHowToComposit2 state to storage, and then starts the composition tutorial before
 * unloading its own scene.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage.Local;
using Belretec.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Home.Tutorial
{
    public class HomeTutorialTester : MonoBehaviour
    {
        public FirstCaptain firstCaptain;
        

        private IEnumerator Start()
        {
            yield return (StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait()));
            SceneTransitionManager.Instance.Init(ScenePath.Create(gameObject.scene.name));
            var state = TutorialStatusStorage.Instance.GetTutorialStatusData();
            state.firstCaptain = (int)firstCaptain;
            state.currentState = (int)TutorialState.ActionHowToComposit2;
            state.Save();
            TutorialProgressController.Instance.StartTutorialComposition(firstCaptain);
            SceneManager.UnloadScene(gameObject.scene.name);
        }
    }
}
