/*
 * Modal settings popup opened on the canvas stack of a given scene. Open loads the prefab, and
 * Init builds its titled window, wires the OK button and shows it. The back, home and OK paths all
 * go through Close, which applies the stored operator-notification setting, hides the popup once
 * the notification manager reports back, and then runs the caller's next step.
 */
using Belretec.Card.UI;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Notifications;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Home;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Settings.UI
{
    public class SettingPopupUI : AnimationUICanvasBehaviour, IBackButtonOwner, IHomeButtonOwner
    {
        private const string PrefabDir = "Common/UI";
        private const string Title = "各種設定";

        [SerializeField]
        private RectTransform windowTransform = null;

        [SerializeField]
        private RectTransform paperTransform = null;

        [SerializeField]
        private ButtonEventTrigger okButton = null;

        protected Window window;

        protected System.Action okAction = null;

        public override bool IsPrefab => true;

        public override bool IsModal => true;

        public static SettingPopupUI Open(Scene scene, System.Action onOK)
        {
            // Uses the CanvasStack cached or found for that scene, so the popup is opened in that
            // scene.
            SettingPopupUI settingPopupUI = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByDirName<SettingPopupUI>(PrefabDir);
            settingPopupUI.Init(onOK);
            return settingPopupUI;
        }

        private void Init(System.Action onOK)
        {
            this.window = WindowInstantiater.CreateWindow(windowTransform, Title);
            this.window.ShowBottomBar(true);
            InitButton(onOK);
            this.Show();
        }

        protected void InitButton(System.Action onOk)
        {
            this.okAction = onOk;
            this.okButton.onClick.RemoveAllListeners();
            this.okButton.onClick.AddListener(() =>
            {
                // The listener removes itself before closing, so repeated taps during the hide
                // cannot close the popup twice.
                this.okButton.onClick.RemoveAllListeners();
                this.Ok();
            });
        }

        public void Close(System.Action onNext)
        {
            // The notification setting is pushed first; hiding and onNext wait for its completion
            // callback.
            OneSceneSingletonMonoBehaviour<NotificationManager>.Instance.SetEnableOperatorNotification(LocalSetting.NotifyOperationMessage,
                delegate()
                {
                    Hide(() =>
                    {
                        onNext.SafeCall();
                    });
                });
        }

        public void ClickBackButton()
        {
            Close(null);
        }

        public void ClickHomeButton()
        {
            Close(() =>
            {
                // Runs only after the popup has finished hiding, then opens the home entrance in
                // this popup's scene.
                PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene, null);
            });
        }

        private void Ok()
        {
            Close(null);
        }
    }
}
