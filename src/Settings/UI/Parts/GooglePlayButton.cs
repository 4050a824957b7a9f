/*
 * Toggles the Google Play Games account link from the settings screen. Start picks the linked or
 * unlinked sprite from the live authentication state. A click asks for confirmation in a choice
 * dialog before signing in or out through GooglePlayGamesWrapper, and each path ends with a result
 * dialog in the button's own scene.
 */
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Belretec.Settings.UI.Parts
{
    public class GooglePlayButton : MonoBehaviour
    {
        [SerializeField]
        ButtonEventTrigger buttonEventTrigger;
        [SerializeField]
        private Image buttonImage;

        [SerializeField]
        private Sprite linkOnSprite;
        [SerializeField]
        private Sprite linkOffSprite;

        void Start()
        {
            buttonEventTrigger.onClick.RemoveAllListeners();
            buttonEventTrigger.onClick.AddListener(OnClick);
            var isSingedIn = Social.localUser.authenticated;
            buttonImage.sprite = isSingedIn ? linkOnSprite : linkOffSprite;
        }

        void OnClick()
        {
            if (Social.localUser.authenticated)
            {
                Common.UI.CommonDialog.OpenChoiceDialogL("アカウント連動を解除しますか？", this.gameObject.scene,
                    () => LogOut(), null);
            }
            else
            {
                Common.UI.CommonDialog.OpenChoiceDialogL("GooglePlayとアカウント連動しますか？", this.gameObject.scene,
                    () => LogIn(), null);
            }
               
        }
        
        void LogIn()
        {
            GooglePlayGamesWrapper.SignIn(ret =>
            {
                // The sprite changes only on success; a failed sign-in keeps the unlinked sprite
                // and only shows the failure message.
                if(ret) buttonImage.sprite = linkOnSprite;
                var message = ret ? "GooglePlayに連動しました" : "GooglePlay連動に失敗しました";
                Common.UI.CommonDialog.OpenDialogL(message, this.gameObject.scene, null);
            });
        }

        void LogOut()
        {
            // The sprite and message are updated right away without waiting for a callback, which
            // is null here.
            GooglePlayGamesWrapper.SignOut(null);
            buttonImage.sprite = linkOffSprite;
            Common.UI.CommonDialog.OpenDialogL("アカウント連動を解除しました", this.gameObject.scene, null);
        }
    }
}
