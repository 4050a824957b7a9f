/*
 * Opens the forced-link confirmation popup with OK and cancel buttons, then turns the two
 * serialized warning texts on or off from the conflict code.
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
    /// <summary>
    /// Shows which ID is already linked elsewhere; for both IDs conflicting, both warnings are
    /// shown.
    /// </summary>
    public class HandingOverVerifyForceConfirmPopupUI : HandingOverPopupUI
    {
        [SerializeField] private Text warningGid = null;
        [SerializeField] private Text warningAid = null;

        public static void Open(ErrorCode errorCode, Scene scene, Action onOK, Action onCancel)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverVerifyForceConfirmPopupUI>(PrefabDir);

            popup.Init(errorCode, onOK, onCancel);
        }

        private void Init(ErrorCode errorCode, Action onOK, Action onCancel)
        {
            // The base Init runs first, so the window is built and shown before the warnings are
            // set.
            Init(HandingOverMessageType.VerifyForceConfirm, onOK, onCancel);

            // Codes other than the three conflict codes leave both texts as the prefab sets them.
            switch (errorCode)
            {
                case ErrorCode.AlreadyLinkedAnotherAid:
                    warningGid.enabled = false;
                    warningAid.enabled = true;
                    break;

                case ErrorCode.AlreadyLinkedAnotherGid:
                    warningGid.enabled = true;
                    warningAid.enabled = false;
                    break;

                case ErrorCode.AlreadyLinkedAnotherGidAndAid:
                    warningGid.enabled = true;
                    warningAid.enabled = true;
                    break;
            }
        }
    }
}
