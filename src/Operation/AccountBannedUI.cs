/*
 * Shows a modal error dialog for a banned account. Open pushes the prefab onto the scene's
 * CanvasStack, and Init builds the window and paper background, fills the inquiry contact and the
 * user ID, and clears any processing indicator. OK hides the dialog and then runs the optional
 * callback, and the system back action is routed through that same OK handler.
 */
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Operation
{
    /// <summary>
    /// アカウントが凍結された
    /// </summary>
    public class AccountBannedUI : AnimationUICanvasBehaviour
    {
        #region SerializeField

        [SerializeField]
        private RectTransform windowTransform;

        [SerializeField]
        private RectTransform paperTransform;

        [SerializeField]
        private OKButtonEventTrigger okButton;

        [SerializeField]
        private Text inqueryText;

        [SerializeField]
        private Text userIdText;

        #endregion
			
        private string url;
        private bool isMaintenance;

        private static readonly string PrefabPath = "Prefabs/Operation/AccountBannedUI";

        private static readonly string Inquery = "パズルオブエンパイアお客様サポート係\n" + Belretec.Constants.MailAddress.Inquery;

        private static readonly string UserIdFormat = "お客様のIDを必ず御記載ください。\nID：{0}";

        public override bool IsModal
        {
            get { return true; }
        }

        /// <summary>
        /// Loads the prefab from PrefabPath through the scene's CanvasStack, then initializes and
        /// shows it in one call; onOk may be null.
        /// </summary>
        public static AccountBannedUI Open(Scene scene, Action onOk = null)
        {
            var ui = CanvasStack
                .GetInstance(scene)
                .OpenCanvasByFullPath<AccountBannedUI>(PrefabPath);

            ui.Init(onOk);

            return ui;
        }

        private void Init(Action onOk)
        {
            // Creates the framed window inside windowTransform with a bottom bar, which is where
            // the OK button is placed.
            var window = WindowInstantiater.CreateWindow(windowTransform, "エラー");
            window.ShowBottomBar(true);

            RectTransform paper = PaperWindowInstantiater.CreateWindow(paperTransform);
            // Moving the paper to first sibling draws it behind the dialog's other children.
            paper.SetAsFirstSibling();
            inqueryText.text = Inquery;
            var myself = NetworkMaster.Instance.LoginData;
            long userId = 0;//ログイン時にスタート画面が出ているのでありえないが、保険でidは0とする
            if (myself.ExistAccessToken)
            {
                userId = myself.UserId;
            }
            // Fmt puts the ID into the {0} slot, so with no access token the text shows ID 0.
            userIdText.text = UserIdFormat.Fmt(userId);

            // Clears the processing indicator so the modal is not left under a spinner from the
            // request that failed.
            OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>
                .Instance.Clear();

            // Clearing listeners before adding one keeps a reused instance from running onOk more
            // than once per click.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(
                () => Hide(()=>
                    {
                        DelegateExtensions.SafeCall(onOk);
                    }
                )
            );
            this.Show(null);
        }

        /// <summary>
        /// The system back action runs the same OK handler as a tap, so it also hides the dialog
        /// and runs onOk.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            okButton.onClick.Invoke();
            return false;
        }
    }
}
