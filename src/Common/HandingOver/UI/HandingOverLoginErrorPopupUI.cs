/*
 * Opens the login error popup with only an OK button, then enables exactly one of three serialized
 * texts, chosen from the error code the caller passes in.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Common.HandingOver.UI
{
    public class HandingOverLoginErrorPopupUI : HandingOverPopupUI
    {
        [SerializeField] private Text messageAcountNotFound = null;
        [SerializeField] private Text messageDefault = null;
        [SerializeField] private Text messageGoogleLoginFailed = null;

        public static void Open(ErrorCode errorCode, Scene scene, Action onOK)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverLoginErrorPopupUI>(PrefabDir);

            popup.Init(errorCode, onOK);
        }

        private void Init(ErrorCode errorCode, Action onOK)
        {
            Init(HandingOverMessageType.LoginError, onOK);

            // Success is what the manager passes for a cancel or failed Google sign-in, so it
            // selects the Google login text; GoogleLinkNotFound selects the account-not-found
            // text; any other code, such as one kept by the login bad-request handler, falls back
            // to the default text.
            switch (errorCode)
            {
                case ErrorCode.Success:
                    messageAcountNotFound.enabled = false;
                    messageDefault.enabled = false;
                    messageGoogleLoginFailed.enabled = true;
                    break;

                case ErrorCode.GoogleLinkNotFound:
                    messageAcountNotFound.enabled = true;
                    messageDefault.enabled = false;
                    messageGoogleLoginFailed.enabled = false;
                    break;

                default:
                    messageAcountNotFound.enabled = false;
                    messageDefault.enabled = true;
                    messageGoogleLoginFailed.enabled = false;
                    break;
            }
        }
    }
}
