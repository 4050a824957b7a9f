/*
 * Builds a modal popup with OK and cancel actions on top of PopUp. OpenDialog gets the popup for a
 * scene from PopUpScreen, then wires OK, close and cancel so that each calls Hide and hands it the
 * caller's callback, then shows the popup. The Safe variants defer all of that to the end of the
 * frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Belretec.Common.UI.Input;

namespace Belretec.Common.UI
{
    /// <summary>
    /// Arguments for OpenDialog; either callback may stay null and is then skipped.
    /// </summary>
    public class OkCancelPopUpParameter
    {
        public string message;
        public System.Action onOk;
        public System.Action onCancel;
        public Vector2 windowSize;

        public OkCancelPopUpParameter(string message)
        {
            this.message = message;
        }
    }

    public class OkCancelPopup : PopUp
    {
        [SerializeField] protected ButtonEventTrigger cancelButton;

        public override bool IsPrefab { get { return true; } }

        public static void SafeOpenDialog(OkCancelPopUpParameter parameter, Scene scene)
        {
            // The popup is opened later, so this variant returns no instance.
            CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() =>
            {
                OpenDialog(parameter, scene);
            });
        }

        public static void SafeOpenDialog(string message, Scene scene, System.Action onOK, System.Action cancel)
        {
            CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() =>
            {
                OpenDialog(message, scene, onOK, cancel);
            });
        }

        public static OkCancelPopup OpenDialog(OkCancelPopUpParameter parameter, Scene scene)
        {
            var dialog = OpenDialog(parameter.message, scene, parameter.onOk, parameter.onCancel);
            if (dialog != null)
            {
                dialog.SetWindowSize(parameter.windowSize.x, parameter.windowSize.y);
            }
            return dialog;
        }

        public static OkCancelPopup OpenDialog(string message, Scene scene, System.Action ok, System.Action cancel)
        {
            // Returns null when the screen provides no popup; the parameter overload then skips
            // sizing.
            OkCancelPopup dialog = PopUpScreen.ShowCommonModalScreen<OkCancelPopup>(scene);
            
            if (dialog == null)
            {
                return null;
            }

            dialog.MessageDialog(message, () => 
            {
                // The caller's action is handed to Hide as its callback rather than called
                // directly here.
                dialog.Hide(() => 
                {
                    if (ok != null)
                    {
                        ok();
                    }
                });
            }, () =>
            {
                dialog.Hide(() =>
                {
                    if (cancel != null)
                    {
                        cancel();
                    }
                });
            });

            dialog.Show();
            return dialog;
        }
        
        public OkCancelPopup MessageDialog(string message, System.Action ok, System.Action cancel)
        {
            // The same cancel action is passed to both SetCloseButton and SetCancelButton.
            OkCancelPopup dialog = SetMessage(message).SetOkButton(ok).SetCloseButton(cancel) as OkCancelPopup;
            return dialog.SetCancelButton(cancel);
        }

        public OkCancelPopup SetWindowSize(float width, float height)
        {
            baseParent.sizeDelta = new Vector2(width, height);
            return this;
        }

        public OkCancelPopup SetCancelButton(System.Action cancel)
        {
            cancelButton.gameObject.SetActive(true);
            // Clearing the listeners first stops repeated calls from stacking them. The two
            // listeners added below run in order: first Hide, then cancel.
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(() =>
            {
                Hide();
            });
            cancelButton.onClick.AddListener(() =>
            {
                if (cancel != null)
                {
                    cancel();
                }
            });
            return this;
        }
    }
}
