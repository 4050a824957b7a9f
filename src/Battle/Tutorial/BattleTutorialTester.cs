/*
 * Lets the battle tutorial scene start on its own. It loads the shared singleton scene, then
 * initialises scene transitions with this scene and starts the network layer. After waiting one
 * frame, it starts the battle tutorial for the serialized first captain.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Tutorial;
using UnityEngine;

namespace Belretec.Battle.Tutorial
{
    public class BattleTutorialTester : MonoBehaviour
    {
        [SerializeField] private FirstCaptain firstCaptain;

        /// バトルチュートリアルシーンのみの状態でスタートしても動作するように
        private IEnumerator Start()
        {
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            SceneTransitionManager.Instance.Init(ScenePath.Create(gameObject.scene.name));
            NetworkMaster.Instance.Init();
            yield return null;
            TutorialProgressController.Instance.StartBattleTutorial(firstCaptain);
        }
    }
}
