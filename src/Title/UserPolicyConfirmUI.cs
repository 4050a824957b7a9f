/*
 * Shows a modal user-policy dialog unless the stored application data already records acceptance.
 * In that case Open reports AlreadyAccepted immediately and returns null, so callers must handle a
 * null canvas. Accept signs in through the Google Play Games wrapper and, once the sign-in
 * callback runs, saves the acceptance flag, hides the dialog and reports Accept. Reject, also
 * reached through the system back input, shows a notice dialog and reports Reject after that
 * dialog's callback runs and the canvas hides.
 */
using System;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine.SceneManagement;
using Belretec.Common.UI.UICanvas;
using Belretec.Settings;
using UnityEngine;

namespace Belretec.Title
{
    public class UserPolicyConfirmUI : AnimationUICanvasBehaviour
    {
        private static readonly string PrefabPath = "Prefabs/Title/UserPolicyConfirmUI";

        [SerializeField] private ButtonEventTrigger userPolicyButton;
        [SerializeField] private ButtonEventTrigger acceptButton;
        [SerializeField] private ButtonEventTrigger rejectButton;
        private Action<UserPolicyResult> onHide;

        public override bool IsModal
        {
            get { return true; }
        }
        
        public static UserPolicyConfirmUI Open(Scene scene, Action<UserPolicyResult> callback)
        {
            var userPoliceData = ApplicationStorage.Instance.GetOrAddDataById((long)LocalStorageIdEnum.ApplicationData);
            if (userPoliceData.isUserPolicyAccepted)
            {
                callback.SafeCall(UserPolicyResult.AlreadyAccepted);
                return null;
            }
            
            var canvas = CanvasStack.GetInstance(scene)
                .OpenCanvasByFullPath<UserPolicyConfirmUI>(PrefabPath);
            
            canvas.Init(callback);
            canvas.Show(null);
            return canvas;
        }

        void Init(Action<UserPolicyResult> callback)
        {
            onHide = callback;
            InitButtons(OnAccept, OnReject);
        }

        
        /// <summary>
        /// Removing listeners first keeps a reused prefab instance from firing a handler more than
        /// once per click.
        /// </summary>
        void InitButtons(Action onAccept, Action onReject)
        {
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(() => { onAccept.SafeCall(); });
            
            rejectButton.onClick.RemoveAllListeners();
            rejectButton.onClick.AddListener(() => { onReject.SafeCall(); });
        }

        void OnAccept()
        {
            // All three buttons are disabled first so a second tap cannot start another sign-in or
            // dialog while the first is pending; nothing here re-enables them.
            DisableButtons();
            
            // The sign-in result is not inspected: acceptance is saved whatever the callback
            // receives.
            GooglePlayGamesWrapper.SignIn((ret) =>
            {
                var appData = ApplicationStorage.Instance.GetOrAddDataById((long)LocalStorageIdEnum.ApplicationData);
                appData.isUserPolicyAccepted = true;
                appData.Save();
                                    
                Hide(() =>
                {
                    onHide.SafeCall(UserPolicyResult.Accept);
                });
            });
        }

        void OnReject()
        {
            DisableButtons();
            
            // The notice says the game cannot start without agreeing to the terms; Reject is
            // reported only after this dialog's callback runs and the hide completes.
            CommonDialog.OpenDialogL("本利用規約に同意されない場合は\nゲームを開始することができません", gameObject.scene, () =>
            {
                Hide(() =>
                {
                    onHide.SafeCall(UserPolicyResult.Reject);
                });
            });
        }

        void DisableButtons()
        {
            userPolicyButton.SetDisabledState();
            acceptButton.SetDisabledState();
            rejectButton.SetDisabledState();
        }
        
        /// <summary>
        /// Back input is treated exactly like pressing reject, so it also disables the buttons and
        /// ends with a Reject result.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            OnReject();
            return false;
        }
    }
}
