/*
 * Fills in the title screen's version and user ID label and sets up its cache clear button. Build
 * subscribes to the scene's UserId variable and then sets it, so OnUserIdChanged can format the
 * label from that value. The ID is 0 when the login data holds no access token. The cache clear
 * button is hidden until the tutorial is completed. Confirming its dialog empties the asset cache,
 * unloads downloaded cue sheets and reloads the scene after a notice.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Client;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.Support;
using Belretec.Common.Storage.Local;
using Belretec.Network;
using Belretec.Common.Storage;
using Belretec.Settings;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;

namespace Belretec.Title
{
    public class TitleEntranceBuilder : MonoBehaviour
    {
        private static readonly string BackgroundImagePath = "Textures/Title/Title";
        [SerializeField]
        private RectTransform userIdRectTransform;
        [SerializeField]
        private RectTransform criwareLogoRectTransform;
        [SerializeField]
        private Image background;
        [SerializeField]
        Text versionAndUserIdText;
        [SerializeField]
        ButtonEventTrigger buttonCache;
        Button googlePlayLoginButton;
        TitleEntranceStarter starter;

        public IEnumerator Build(TitleEntranceStarter starter)
        {
            this.starter = starter;
            // Subscribing comes before SetValue so that the label can react to the value set just
            // below.
            OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance.Variables.UserId.Changing += OnUserIdChanged;

            var userId = NetworkMaster.Instance.LoginData.ExistAccessToken
                ? NetworkMaster.Instance.LoginData.UserId
                : 0;
            OneSceneSingletonMonoBehaviour<TitleSceneRoot>.Instance.Variables.UserId.SetValue(userId);

            InitButtons(OnCacheClear);
            yield return null;
        }

        void OnUserIdChanged(long userId)
        {
            var version = "Ver{0}".Fmt(ApplicationUtil.GetDisplayAppVersion());
            // An ID of 0 or less shows only the version. For example, a user ID of 42 gives "Ver"
            // plus the version, a space and "ID:42".
            if (userId > 0)
            {
                versionAndUserIdText.text = "{0} {1}".Fmt(version, "ID:" + userId);
            }
            else
            {
                versionAndUserIdText.text = version;
            }
        }

        void InitButtons(System.Action onCacheClear)
        {
            buttonCache.onClick.RemoveAllListeners();
            buttonCache.onClick.AddListener(() => { onCacheClear.SafeCall(); });
            if (!TutorialStatusStorage.Instance.GetTutorialStatusData().isCompleted)
            {
                buttonCache.gameObject.SetActive(false);
            }
        }

        void OnCacheClear()
        {
            // The last argument is null, so no action is given for the other choice.
            CommonDialog.OpenChoiceDialog("キャッシュをクリアしても\nよろしいですか？", gameObject.scene, () => {
                OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.CleanCache();
                OneSceneSingletonMonoBehaviour<SoundManager>.Instance.UnloadAllDownloadedCueSheet();
                CommonDialog.OpenDialog("キャッシュクリアしました。",gameObject.scene, () =>
                {
                    OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReloadActiveScene();
                });
            }, null);
        }
    }
}
