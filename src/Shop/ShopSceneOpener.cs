/*
 * Pushes the shop scene through SceneTransitionManager, showing a now-loading fade screen during
 * the transition.
 */
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using UnityEngine;

namespace Belretec.Shop
{
    public class ShopSceneOpener : MonoBehaviour
    {
        public void OpenShopScene()
        {
            var manager = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance;
            manager.PushScene(ScenePath.Shop, NowLoadingFadeScreen.OpenNowLoadingScreen(true), null, null, null);
        }
    }
}
