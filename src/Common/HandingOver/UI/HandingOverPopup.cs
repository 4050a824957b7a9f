/*
 * Base popup for the handover flow. A table maps each message type to a title, a message and
 * whether a cancel button is shown; Init stores the callbacks, builds a message window inside
 * windowTransform, fills it from that table and shows the popup. OK, Cancel and the back key all
 * close the popup and hand the matching action to Close. Subclasses open their own prefab from
 * PrefabDir and call Init, then set their own texts.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using System;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Common.HandingOver.UI
{
    /// <summary>
    /// One row of the table; ShowCancel decides whether Init passes a cancel handler to the window.
    /// </summary>
    public struct HandingOverPopupParameter
    {
        public string Title;
        public string Message;
        public bool ShowCancel;

        public HandingOverPopupParameter(string title, string message, bool showCancel)
        {
            Title = title;
            Message = message;
            ShowCancel = showCancel;
        }
    }

    public class HandingOverPopupUI : AnimationUICanvasBehaviour
    {
        protected const string PrefabDir = "Common/UI/HandingOver";

        [SerializeField] private RectTransform windowTransform = null;

        private Action okAction = null;
        /// <summary>
        /// Protected so a subclass that sets up its own window can still give the back key a cancel
        /// path.
        /// </summary>
        protected Action cancelAction = null;

        private static readonly string VerifyTitle = "アカウント連携";
        private static readonly string LoginTitle = "データ引継ぎ";

        /// <summary>
        /// Every message type used by the handover popups has an entry; VerifyConfirm and
        /// VerifyForceConfirm share the same text.
        /// </summary>
        protected static Dictionary<HandingOverMessageType, HandingOverPopupParameter> ParameterDic = new Dictionary<HandingOverMessageType, HandingOverPopupParameter>
        {
            {
                HandingOverMessageType.VerifyConfirm,
                new HandingOverPopupParameter(VerifyTitle, "アカウント連携設定を行いますか？", true)
            },
            {
                HandingOverMessageType.VerifyForceConfirm,
                new HandingOverPopupParameter(VerifyTitle, "アカウント連携設定を行いますか？", true)
            },
            {
                HandingOverMessageType.VerifyError,
                new HandingOverPopupParameter(VerifyTitle, "アカウント連携設定ができませんでした", false)
            },
            {
                HandingOverMessageType.VerifySuccess,
                new HandingOverPopupParameter(VerifyTitle, "アカウント連携設定が完了しました", false)
            },

            {
                HandingOverMessageType.LoginConfirm,
                new HandingOverPopupParameter(LoginTitle, "アカウント連携を行いますか？", true)
            },
            {
                HandingOverMessageType.LoginSuccess,
                new HandingOverPopupParameter(LoginTitle, "アカウント連携が完了しました", false)
            },
            {
                HandingOverMessageType.LoginError,
                new HandingOverPopupParameter(LoginTitle, "アカウント連携できませんでした", false)
            },
        };

        public override bool IsModal => true;

        public static void Open(HandingOverMessageType type, Scene scene, Action onOK, Action onCancel = null)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverPopupUI>(PrefabDir);

            popup.Init(type, onOK, onCancel);
        }

        protected void Init(HandingOverMessageType type, Action onOK, Action onCancel  = null, Sprite okSprite = null, Sprite cancelSprite = null)
        {
            okAction = onOK;
            cancelAction = onCancel;

            // A new window is built on every Init and moved to the first sibling, which draws it
            // behind the other children of windowTransform.
            var window = MessageWindowInstantiater.CreateWindow(windowTransform);
            window.transform.SetAsFirstSibling();

            // A type missing from the table leaves the window unfilled, but the popup is still
            // shown.
            var opt = ParameterDic.GetValueOpt(type);
            if (opt.IsDefined)
            {
                var parameter = opt.Get();

                // This local hides the field of the same name; it stays null when ShowCancel is
                // false, while the field keeps onCancel for the back key.
                Action cancelAction = null;
                if (parameter.ShowCancel)
                {
                    cancelAction = Cancel;
                }

                window.Init(parameter.Title, parameter.Message, OK, cancelAction, okSprite, cancelSprite);
            }

            Show();
        }

        /// <summary>
        /// Back always closes through the cancel action; on popups without one it closes through
        /// the OK action, so the caller still hears that the popup has closed.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            Close(cancelAction ?? okAction);
            return false;
        }

        private void OK()
        {
            Close(okAction);
        }

        private void Cancel()
        {
            Close(cancelAction);
        }
    }
}
