/*
 * Shows a modal maintenance or notice popup in camera popup mode. Open loads the prefab through
 * the scene's CanvasStack, wires OK to close that canvas and run the optional callback, and shows
 * it. Init then sets the URL and message, clears the processing indicator and resizes the window
 * to fit. The link button opens a web view, with relative paths placed under StaticPageUrl.
 */
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.Input;
using Belretec.Network;

namespace Belretec.Operation
{
    public class MaintenanceUI : AnimationUICanvasBehaviour
    {
        #region SerializeField

        [SerializeField]
        private RectTransform window;

        [SerializeField]
        private RectTransform webLink;

        [SerializeField]
        private Text title;

        [SerializeField]
        private Text message;

        [SerializeField]
        private Text linkText;

        [SerializeField]
        private OKButtonEventTrigger okButton;

        [SerializeField]
        private ButtonEventTrigger buttonEventTrigger;

        #endregion


        private string url;
        private bool isMaintenance;

        private static readonly string PrefabPath = "Prefabs/Operation/MaintenanceUI";

        public override bool IsModal
        {
            get { return true; }
        }

        public override CanvasStackMode Mode
        {
            get { return CanvasStackMode.CameraModePopup; }
        }
			
        public static MaintenanceUI Open(Scene scene, Action onOk = null)
        {
            var ui = CanvasStack
                .GetInstance(scene)
                .OpenCanvasByFullPath<MaintenanceUI>(PrefabPath);
            
            // The OK listener calls Hide, then this action, which closes the canvas on the stack
            // and then runs onOk.
            ui.SetOkButton(()=>
            {
                CanvasStack
                   .GetInstance(scene)
                   .CloseCanvas(ui);

                onOk.SafeCall();
            });

            ui.Show(null);

            return ui;
        }

        /// <summary>
        /// Clearing listeners first means the link button keeps only one handler.
        /// </summary>
        void Start()
        {
            this.buttonEventTrigger.onClick.RemoveAllListeners();
            this.buttonEventTrigger.onClick.AddListener(OnClickWebLink);
        }

        /// <summary>
        /// Called after Open; Build measures the message just set here.
        /// </summary>
        public void Init(string url, string message, bool isMaintenance)
        {
            this.url = url;
            this.message.text = message;
            this.isMaintenance = isMaintenance;

            OneSceneSingletonMonoBehaviour<ProcessingIndicatorController>
                .Instance.Clear();

            this.Build();
        }

        void Build()
        {
            bool hasUrl = !StringExtension.IsNullOrWhiteSpace(this.url);
            // Text sits at 75 when a link row is shown and at 40 without it.
            this.message.rectTransform.SetLocalPosY(hasUrl ? 75 : 40);
            // Each newline adds 50. With a URL and two newlines the height is 600 + 100 = 700;
            // with no URL and one line it is 520.
            int height = (hasUrl ? 600 : 520) + 50*(this.message.text.CountChars('\n'));
            // The link row is shown only when the URL is not blank, so the click handler runs only
            // with a real URL.
            this.webLink.gameObject.SetActive(hasUrl);
            this.window.sizeDelta = new Vector2(window.sizeDelta.x, height);
        }

        public MaintenanceUI SetOkButton(Action ok)
        {
            // The OK button is activated here, so a prefab may keep it hidden by default.
            this.okButton.gameObject.SetActive(true);
            this.okButton.onClick.RemoveAllListeners();
            this.okButton.onClick.AddListener(() => {
                Hide(null);
                if (ok != null)
                {
                    ok();
                }
            });
            return this;
        }

        private void OnClickWebLink() {
            // A URL not starting with "http" is treated as a path: "/info" becomes StaticPageUrl
            // followed by "/info".
            var openUrl = (!url.StartsWith("http"))
                            ? NetworkConfig.StaticPageUrl + url
                            : url;

            if(!isMaintenance) {
                WebViewPopupUI.OpenCanvas(openUrl, this.gameObject.scene);
            } else {
                WebViewPopupUI.OpenCanvas(openUrl, this.gameObject.scene);
            }
        }

        /// <summary>
        /// The system back action follows the same path as tapping OK.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            this.okButton.onClick.Invoke();
            return false;
        }
    }
}
