/*
 * When this scene is run on its own, it brings up the singleton scene, the scene manager and the
 * network. It then waits a frame, starts the tutorial summon for the chosen captain and unloads
 * its own scene.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Summon.Effect.Tutorial
{
    public class TutorialSummonTester : MonoBehaviour
    {
        public FirstCaptain firstCaptain;

        IEnumerator Start()
        {
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            SceneTransitionManager.Instance.Init(ScenePath.Create(gameObject.scene.name));
            NetworkMaster.Instance.Init();

            // One frame passes between initialising the singletons and starting the tutorial.
            yield return null;

            TutorialProgressController.Instance.StartTutorialSummon(firstCaptain);
            SceneManager.UnloadScene(gameObject.scene.name);
        }
    }
}
