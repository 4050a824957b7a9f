/*
 * Confirmation popup for linking a Google account that also shows the mail address already linked.
 * It skips the base Init, fills its own serialized window with the VerifyConfirm text, and starts
 * a request for the linked account. The request callbacks store the text to show and raise
 * needUpdate, and Update copies it into the label in a later frame. A NotLinkToGoogle code shows
 * NoLinekedAddress; any other code passed to the error handler opens an error dialog, whose
 * callback sets GetAddressError.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using Elrezo;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Common.HandingOver.UI
{
    public class HandingOverVerifyConfirmPopupUI : HandingOverPopupUI
    {
        private static readonly string NoLinekedAddress = "なし";
        private static readonly string GetAddressError = "情報の取得に失敗しました";

        [SerializeField] private MessageWindow msgWindow = null;
        [SerializeField] private Text mailAddressText = null;
        [SerializeField] private Sprite okButtonSprite = null;

        /// <summary>
        /// needUpdate and address carry the result from the request callbacks to Update; the label
        /// changes only when needUpdate is true.
        /// </summary>
        private bool needUpdate = false;
        private string address = string.Empty;

        public static void Open(Scene scene, Action onOK, Action onCancel)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<HandingOverVerifyConfirmPopupUI>(PrefabDir);

            popup.Init(onOK, onCancel);
        }

        /// <summary>
        /// This bypasses the base Init, so its own msgWindow is set up; only the base cancel field
        /// is set, for the back key.
        /// </summary>
        private void Init(Action onOK, Action onCancel)
        {
            var sprite = okButtonSprite;
            // Set so the back key, handled in the base class, closes through onCancel.
            cancelAction = onCancel;

            var opt = ParameterDic.GetValueOpt(HandingOverMessageType.VerifyConfirm);
            if (opt.IsDefined)
            {
                var parameter = opt.Get();
                // Both buttons are wired here whatever ShowCancel says, and each closes the popup
                // with its own action.
                msgWindow.Init(
                    parameter.Title,
                    parameter.Message,
                    () => { Close(onOK); },
                    () => { Close(onCancel); },
                    sprite
                );
            }

            // The label stays empty until a result arrives.
            this.mailAddressText.text = string.Empty;
            StartCoroutine(InitAsync());

            Show();
        }

        private IEnumerator InitAsync()
        {
            var future = NetworkMaster.Instance.UserManager.LinkedGoogleAccount();
            var coroutine = StartCoroutine(
                future.CoComplete(
                    (result) =>
                    {
                        if (result.Success)
                        {
                            this.address = result.Result.result.mailAddress;

                            Debug.Log("LinkedGoogleAccount Success");
                            needUpdate = true;
                        }
                        else
                        {
                            Debug.Log("LinkedGoogleAccount Failed");

                            result.ErrorHandling(
                                (errorCode) =>
                                {
                                    switch (errorCode)
                                    {
                                        case ErrorCode.NotLinkToGoogle:
                                            needUpdate = true;
                                            address = NoLinekedAddress;
                                            break;

                                        default:
                                            // address changes only from inside the dialog's
                                            // callback.
                                            CommonDialog.OpenErrorDialogL(errorCode, this.gameObject.scene, () =>
                                            {
                                                needUpdate = true;
                                                address = GetAddressError;
                                            });
                                            break;
                                    }
                                });

                        }
                    }
                )
            );

            // Waits for the inner coroutine; nothing runs after it.
            yield return coroutine;
        }

        /// <summary>
        /// Applies a stored address once and clears the flag, so the label is written once per
        /// result.
        /// </summary>
        private void Update()
        {
            if (needUpdate == true)
            {
                this.mailAddressText.text = this.address;
                needUpdate = false;
            }
        }
    }
}
