/*
 * A modal camera-mode popup that frames a web view inside a generated window, which gets CloseWeb
 * as its callback in Start. OpenCanvas takes the popup from the scene's canvas stack by prefab
 * directory and calls OpenWeb. OpenWeb hides the canvas, then shows it, and in the show callback
 * converts the frame's anchors and the authored margins into screen-pixel margins for the panel
 * before loading the URL. SafeOpenCanvas defers the same work to the end of the frame.
 */
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Common.UI
{
    public class WebViewPopupUI : AnimationUICanvasBehaviour
    {
        [SerializeField] private WebViewPanel webViewPanel = default;

        [SerializeField] private RectTransform windowRectTransform = default;

        [SerializeField] private RectTransform frameRectTransform = default;

        [SerializeField] private int windowMarginTop = 0;

        [SerializeField] private int windowMarginLeft = 0;

        [SerializeField] private int windowMarginRight = 0;

        [SerializeField] private int windowMarginBottom = 0;

        private static readonly string PrefabDir = $"Common/UI";

        public override CanvasStackMode Mode
        {
            get
            {
                return CanvasStackMode.CameraModePopup;
            }
        }

        private void Start()
        {
            var newWindow = WindowInstantiater.CreateWindow(windowRectTransform, true, CloseWeb);
            newWindow.SetBackgroundColor(Color.black);
            var tempTransform = newWindow.transform as RectTransform;
            // Adds the created window's bottom offset to the authored bottom margin. For example,
            // offsetMin.y of -12.5 and a margin of 20 give 20 + (-13) = 7.
            windowMarginBottom += Mathf.FloorToInt(tempTransform.offsetMin.y);
        }

        public void OpenWeb(string url)
        {
            canvasSwitch.Hide(true);
            // The panel is only positioned and loaded after the canvas has been shown.
            canvasSwitch.Show(false, () =>
            {
                gameObject.SetActive(true);
                // Anchors give a fraction of the screen and margins are authored for a 1080-high
                // layout. For example, on a 2160-high screen with anchorMax.y 0.9 and a margin of
                // 20, top is 216 + 40 = 256 pixels.
                webViewPanel.top = Mathf.FloorToInt((Screen.height * (1 - frameRectTransform.anchorMax.y)) + ((float)windowMarginTop * Screen.height / 1080f));
                // Anchor y counts from the bottom edge, hence anchorMin.y for the bottom.
                webViewPanel.bottom = Mathf.FloorToInt((Screen.height * frameRectTransform.anchorMin.y) + ((float)windowMarginBottom * Screen.height / 1080f));
                // Horizontal margins scale against a 1920-wide layout. For example, a 3840-wide
                // screen with anchorMin.x 0.05 and a margin of 10 gives left 192 + 20 = 212
                // pixels.
                webViewPanel.left = Mathf.FloorToInt((Screen.width * frameRectTransform.anchorMin.x) + ((float)windowMarginLeft * Screen.width / 1920f));
                webViewPanel.right = Mathf.FloorToInt((Screen.width * (1 - frameRectTransform.anchorMax.x)) + ((float)windowMarginRight * Screen.width / 1920f));
                webViewPanel.Load(url);
            });
        }

        public void CloseWeb()
        {
            webViewPanel.Unload();
            Hide();
        }

        public static void SafeOpenCanvas(string url, Scene scene)
        {
            // Runs OpenCanvas after the current frame ends rather than immediately.
            CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() =>
            {
                OpenCanvas(url, scene);
            });
        }

        public static void OpenCanvas(string url, Scene scene)
        {
            var instance = CanvasStack.GetInstance(scene).OpenCanvasByDirName<WebViewPopupUI>(PrefabDir);
            // OpenWeb runs on the instance the stack returned, so the URL reaches that popup's
            // panel.
            instance.OpenWeb(url);
        }

        public override bool IsModal
        {
            get
            {
                return true;
            }
        }

    }
}
