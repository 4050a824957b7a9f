/*
 * Static helpers that open one-button and OK/Cancel popups in a given scene, all through
 * PopUp.SafeOpenDialog or OkCancelPopup.SafeOpenDialog. The parameter builders set a normal or
 * large (L) window size and the callbacks, and the error variants first look up the message for an
 * ErrorCode through CommonErrorMessage. WaitDialog runs OpenDialogCR on CoroutineRunner and
 * returns a coroutine that ends only after OK is pressed, so a caller can yield on it.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Localization;
using Belretec.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI
{
    /// <summary>
    /// 共通ダイアログ処理
    /// </summary>
    public static class CommonDialog
    {
        #region OneWayDialog
        public static void OpenDialog(string message, Scene scene, Action onOK = null)
        {
            PopUp.SafeOpenDialog(message, scene, onOK);
        }

        public static void OpenDialog(PopUpParameter parameter, Scene scene)
        {
            PopUp.SafeOpenDialog(parameter, scene);
        }

        public static Coroutine WaitDialog(string message, Scene scene)
        {
            return CoroutineRunner.Instance.SafeStartCoroutine(OpenDialogCR(message, scene), null);
        }

        public static Coroutine WaitDialog(PopUpParameter parameter, Scene scene)
        {
            return CoroutineRunner.Instance.SafeStartCoroutine(OpenDialogCR(parameter, scene), null);
        }
        
        /// <summary>
        /// Polls once per frame until the OK callback sets the captured flag; the yielded value is
        /// always false and only the frame pause matters.
        /// </summary>
        public static IEnumerator OpenDialogCR(string message, Scene scene)
        {
            bool ok = false;
            
            PopUp.SafeOpenDialog(message, scene, () => { ok = true; });
            
            while(!ok) {
                yield return ok;
            }
        }

        public static IEnumerator OpenDialogCR(PopUpParameter parameter, Scene scene)
        {
            bool ok = false;

            // The caller's onOk is kept and run after the flag is set. The parameter object itself
            // is changed, so passing the same instance again wraps the callback a second time.
            var callback = parameter.onOk;
            parameter.onOk = () =>
            {
                ok = true;
                callback.SafeCall();
            };
            
            PopUp.SafeOpenDialog(parameter, scene);
            
            while(!ok) {
                yield return ok;
            }
        }
        #endregion

        #region TwoWayDialog
        public static void OpenChoiceDialog(string message, Scene scene, Action ok, Action cancel = null)
        {
            OkCancelPopup.SafeOpenDialog(message, scene, ok, cancel);
        }

        public static void OpenDialog(OkCancelPopUpParameter parameter, Scene scene)
        {
            OkCancelPopup.SafeOpenDialog(parameter, scene);
        }
        #endregion

        #region BigDialog

        public static PopUpParameter GetPopUpParameter(string message, Action onOK = null)
        {
            var parameter = new PopUpParameter(message);
            // One-button sizes are 800×500 for normal and 860×600 for large.
            parameter.windowSize = new Vector2(800.0f, 500.0f);
            parameter.onOk = onOK;
            return parameter;
        }

        public static PopUpParameter GetPopUpParameterL(string message, Action onOK = null)
        {
            var parameter = GetPopUpParameter(message, onOK);
            // Only the size is replaced; the message and callback from GetPopUpParameter stay.
            parameter.windowSize = new Vector2(860.0f, 600.0f);
            return parameter;
        }

        public static void OpenDialogL(string message, Scene scene, Action onOK = null)
        {
            var parameter = GetPopUpParameterL(message, onOK);
            OpenDialog(parameter, scene);
        }

        public static OkCancelPopUpParameter GetOkCancelPopUpParameter(string message,
                                                                       Action ok,
                                                                       Action cancel = null)
        {
            var parameter = new OkCancelPopUpParameter(message);
            // The normal OK/Cancel size is 860×600, the same as the large one-button size; the
            // large OK/Cancel size is 1000×600.
            parameter.windowSize = new Vector2(860.0f, 600.0f);
            parameter.onOk = ok;
            parameter.onCancel = cancel;
            return parameter;
        }

        public static OkCancelPopUpParameter GetOkCancelPopUpParameterL(string message,
                                                                        Action ok,
                                                                        Action cancel = null)
        {
            var parameter = GetOkCancelPopUpParameter(message, ok, cancel);
            parameter.windowSize = new Vector2(1000.0f, 600.0f);
            return parameter;
        }

        public static void OpenChoiceDialogL(string message,
                                             Scene scene,
                                             Action ok,
                                             Action cancel = null)
        {
            var parameter = GetOkCancelPopUpParameterL(message, ok, cancel);
            OkCancelPopup.SafeOpenDialog(parameter, scene);
        }

        #endregion

        #region ErrorDialog

        // 通常ウィンドウサイズ
        public static PopUpParameter GetErrorDialogParameter(ErrorCode errorCode, Action onOK = null)
        {
            var parameter = GetPopUpParameter(CommonErrorMessage.GetMessage(errorCode), onOK);
            return parameter;
        }
        
        // 大きいウィンドウサイズ
        public static PopUpParameter GetErrorDialogParameterL(ErrorCode errorCode, Action onOK = null)
        {
            var parameter = GetPopUpParameterL(CommonErrorMessage.GetMessage(errorCode), onOK);
            return parameter;
        }
        
        // 通常ウィンドウサイズ
        public static OkCancelPopUpParameter GetErrorChoiceDialogParameter(ErrorCode errorCode,
                                                                           Action ok,
                                                                           Action cancel = null)
        {
            var parameter = GetOkCancelPopUpParameter(CommonErrorMessage.GetMessage(errorCode), ok, cancel);
            return parameter;
        }
        
        // 大きいウィンドウサイズ
        public static OkCancelPopUpParameter GetErrorChoiceDialogParameterL(ErrorCode errorCode,
                                                                            Action ok,
                                                                            Action cancel = null)
        { 
            var parameter = GetOkCancelPopUpParameterL(CommonErrorMessage.GetMessage(errorCode), ok, cancel);
            return parameter;
        }

        /// <summary>
        /// Uses the message-only overload, so the window gets PopUp's own default size rather than
        /// the 800×500 from GetErrorDialogParameter.
        /// </summary>
        public static void OpenErrorDialog(ErrorCode errorCode, Scene scene, Action onOK = null)
        {
            OpenDialog(CommonErrorMessage.GetMessage(errorCode), scene, onOK);
        }

        public static void OpenErrorChoiceDialog(ErrorCode errorCode,
                                                 Scene scene,
                                                 Action ok,
                                                 Action cancel = null)
        {
            // Likewise passes only the message, so OkCancelPopup chooses the size.
            OpenChoiceDialog(CommonErrorMessage.GetMessage(errorCode), scene, ok, cancel);
        }

        public static void OpenErrorDialogL(ErrorCode errorCode, Scene scene, Action onOK = null)
        {
            // The large variants go through the parameter builders, so they do get 860×600 and
            // 1000×600.
            OpenDialogL(CommonErrorMessage.GetMessage(errorCode), scene, onOK);
        }

        public static void OpenErrorChoiceDialogL(ErrorCode errorCode,
                                                  Scene scene,
                                                  Action ok,
                                                  Action cancel = null)
        {
            OpenChoiceDialogL(CommonErrorMessage.GetMessage(errorCode), scene, ok, cancel);
        }

        public static void OpenErrorDialogArgs(ErrorCode errorCode,
                                               Scene scene,
                                               Action ok,
                                               params object[] args)
        {
            // The looked-up message is used as a format string for args. If Fmt throws
            // FormatException, for example when the text refers to {1} but only one argument is
            // given, the unknown-error text with the numeric code is shown instead.
            var message = CommonErrorMessage.GetMessage(errorCode);
            try {
                message = message.Fmt(args);
            } catch (FormatException) { // とりあえずは捨てる
                message = CommonErrorMessage.UnknownErrorMessage("errorCode: {0}".Fmt((int)errorCode));
            }
            OpenDialog(message, scene, ok);
        }

        public static void OpenErrorDialogArgs(ErrorCode errorCode, Scene scene, params object[] args)
        {
            // The cast binds the call to the overload with an OK callback, passing no callback and
            // forwarding args unchanged as format arguments.
            OpenErrorDialogArgs(errorCode, scene, (Action)null, args);
        }

        #endregion
    }
}
