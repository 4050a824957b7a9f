/*
 * Boots the app from a directly opened scene. It loads the shared singleton scene, initialises
 * scene transitions and networking, and then pushes the Home scene opened on the Summon panel
 * behind a loading screen.
 */
using System.Collections;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Network;

namespace Belretec.Summon.Effect
{
    /// <summary>
    /// 品質保証用の初期シーン
    /// </summary>
    public class ProductSceneTransporter : MonoBehaviour
    {
        IEnumerator Start()
        {
            // The Instance calls below depend on the singletons that this scene load creates, so
            // the load must finish first.
            yield return StartCoroutine(SceneTransitionManager.LoadIndependentSingletonMonoBehavioursSceneAndWait());
            SceneTransitionManager.Instance.Init(ScenePath.Create(this.gameObject.scene.name));
            NetworkMaster.Instance.Init();
            yield return null;
            HomeSceneArgument nextSceneArgument = new HomeSceneArgument(PlaneUIName.Summon);
            SceneTransitionManager.Instance.PushScene(ScenePath.Home, NowLoadingFadeScreen.OpenNowLoadingScreen(true), nextSceneArgument);
        }
    }
}
