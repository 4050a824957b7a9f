/*
 * Asks for confirmation before leaving for the title scene. Confirming pushes the title scene
 * behind a now-loading fade screen, and cancelling does nothing.
 */
using Belretec.Common;
using Belretec.Common.UI.Popup;
using Belretec.Common.UI.SceneTransition;
using UnityEngine;

namespace Belretec.Island.Etc.Parts
{
    public class GoToTitleButton : MonoBehaviour
    {
        public void Open()
        {
            GoToTitleConfirmPopup.Open(gameObject.scene,
                () =>
                { 
                    // The loading screen is opened here, inside the confirm callback, so it only
                    // appears once the player has agreed.
                    OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Title, NowLoadingFadeScreen.OpenNowLoadingScreen(true));
                }, 
                () =>
                {
                    //noop
                });
        }
    }
}
