/*
 * Shows a modal confirmation popup with an OK button and an optional cancel button. Open asks the
 * scene's CanvasStack for an instance loaded from the Common/UI prefab folder. Init then builds
 * the titled window and the paper backdrop, wires the buttons and starts the show animation.
 * Pressing either button runs its stored callback first and then hides the popup through Close.
 */
using System;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI.Popup
{
    public class GoToTitleConfirmPopup : AnimationUICanvasBehaviour
    {
        // UIPrefabフォルダのパス
        private const string PrefabDir = "Common/UI";

              
        [SerializeField]
        private RectTransform windowTransform;
        [SerializeField]
        private RectTransform paperTransform;

        [SerializeField]
        private ButtonEventTrigger okButton;
        [SerializeField]
        private ButtonEventTrigger cancelButton;
        
        protected Window window;
        protected Action okAction;
        protected Action cancelAction;
        
        public override bool IsModal => true;
        
        public static GoToTitleConfirmPopup Open(Scene scene, Action onOK, Action onCance)
        {
            // GetInstance takes the scene, so the popup is opened on that scene's canvas stack.
            // Init is then called on the returned instance, whose serialized fields it uses.
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<GoToTitleConfirmPopup>(PrefabDir);
            popup.Init(onOK, onCance);
            return popup;
        }
        
        private void Init(Action onOK, Action onCance)
        {
            window = WindowInstantiater.CreateWindow(windowTransform, "タイトルへ");
            window.ShowBottomBar(true);

            var paper = PaperWindowInstantiater.CreateWindow(paperTransform);
            // Moving the paper to the first sibling position makes it draw behind its later
            // siblings.
            paper.SetAsFirstSibling();

            InitButton(onOK, onCance);
            
            Show(null);
        }
        
        protected void InitButton(Action onOk, Action onCancel)
        {
            okAction = onOk;
            cancelAction = onCancel;
            
            // Listeners are cleared before one is added, so repeated InitButton calls do not stack
            // handlers. The handler clears them again before running Ok, so a second tap cannot
            // run okAction twice.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() =>
            {
                okButton.onClick.RemoveAllListeners();
                Ok();
            });
            
            // A null cancel callback hides the cancel button entirely, so no button is shown that
            // would only close the popup.
            var shouldEnableCancel = onCancel != null;
            
            cancelButton.gameObject.SetActive(shouldEnableCancel);
            if (shouldEnableCancel)
            {
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(() =>
                {
                    cancelButton.onClick.RemoveAllListeners();
                    Cancel();
                });
            }
        }

        
        /// <summary>
        /// Hides the popup with no completion callback; the animation itself comes from the base
        /// class.
        /// </summary>
        public void Close()
        {
            Hide(null);
        }

        private void Ok()
        {
            okAction?.Invoke();
            Close();
        }

        private void Cancel()
        {
            cancelAction?.Invoke();
            Close();
        }
    }
}
