/*
 * Shows a modal account choice canvas and reports the user's pick through one callback after the
 * hide animation ends. Open pushes the prefab onto the scene's CanvasStack, stores the callback
 * and wires both buttons, then calls Show. Either button disables both buttons and hides with
 * TakeOver or CreateNewAccount. The system back key hides with Cancel.
 */
using System;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;
using Elrezo;

namespace Belretec.Title
{
    public class AccountUI : AnimationUICanvasBehaviour
    {
        private static readonly string PrefabPath = "Prefabs/Title/AccountUI";

        [SerializeField]
        ButtonEventTrigger takeOverButton;
        [SerializeField]
        ButtonEventTrigger createAccountButton;
        Action<AccountResult> onHide;

        public override bool IsModal
        {
            get { return true; }
        }

        public static AccountUI Open(Scene scene, Action<AccountResult> callback)
        {
            var ui = Common.SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<AccountUI>(PrefabPath);
            ui.Init(callback);
            ui.Show();
            return ui;
        }

        void Awake()
        {
        }

        void Init(Action<AccountResult> callback)
        {
            onHide = callback;
            InitButtons(OnTakeOver, OnCreateAccount);
        }

        void InitButtons(Action onTakeOver, Action onCreateAccount)
        {
            // Listeners are cleared first so that a second Init on the same instance does not make
            // one click fire twice.
            takeOverButton.onClick.RemoveAllListeners();
            takeOverButton.onClick.AddListener(() => { onTakeOver.SafeCall(); });
            createAccountButton.onClick.RemoveAllListeners();
            createAccountButton.onClick.AddListener(() => { onCreateAccount.SafeCall(); });
        }

        void OnTakeOver()
        {
            // Both buttons are disabled before hiding so that a second tap during the animation
            // cannot report another result.
            DisableButtons();
            Hide(() => { onHide.SafeCall(AccountResult.TakeOver); });
        }

        void OnCreateAccount()
        {
            DisableButtons();
            Hide(() => { onHide.SafeCall(AccountResult.CreateNewAccount); });
        }

        void DisableButtons()
        {
            takeOverButton.SetDisabledState();
            createAccountButton.SetDisabledState();
        }

        override public bool OnSystemBackWhenOpening()
        {
            Hide(() => { onHide.SafeCall(AccountResult.Cancel); });
            return false;
        }
    }
}
