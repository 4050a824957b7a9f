/*
 * Opens the verify error popup with only an OK button and a message picked by isCancel.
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
    public class HandingOverVerifyErrorPopupUI : HandingOverPopupUI
    {
        private static readonly string ErrorMessage = "時間を置いて再度お試しください";
        private static readonly string CancelMessage = "Googleへのログインに失敗しました";

        [SerializeField] private Text messageText = null;

        public static void Open(bool isCancel, Scene scene, Action onOK)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverVerifyErrorPopupUI>(PrefabDir);

            popup.Init(isCancel, onOK);
        }

        private void Init(bool isCancel, Action onOK)
        {
            // Cancel results get CancelMessage and Fail results get ErrorMessage; the text is set
            // before the base Init shows the popup.
            messageText.text = !isCancel ? ErrorMessage : CancelMessage;
            Init(HandingOverMessageType.VerifyError, onOK);
        }
    }
}
