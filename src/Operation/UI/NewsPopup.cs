/*
 * Opens a modal news popup and fills it once news data has loaded. OpenDialog opens the canvas
 * through the scene's CanvasStack and passes the close callback to Init. Init starts InitAsync as
 * a coroutine, which builds the titled window, wires the OK and two link buttons, and waits for
 * NewsInfoManager to load. The scroll view is initialized only after that wait, and then the popup
 * is shown. Close hides the popup and runs the stored callback afterwards.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.UICanvas;
using Belretec.Operation.Data;
using Belretec.Home;

namespace Belretec.Operation.UI
{
    public class NewsPopup : AnimationUICanvasBehaviour
    {
        #region Canvasing
        public static void OpenDialog(Scene scene, Action onClose = null)
        {
            NewsPopup canvas = null;
            // The HomeAssets prefab is used only when both the singleton and its prefab exist;
            // otherwise the canvas is loaded by the "Operation" directory name.
            if (OneSceneSingletonMonoBehaviour<HomeAssets>.Instance != null && OneSceneSingletonMonoBehaviour<HomeAssets>.Instance.NewsPopupPrefab != null)
            {
                var prefab = OneSceneSingletonMonoBehaviour<HomeAssets>.Instance.NewsPopupPrefab;
                canvas = CanvasStack.GetInstance(scene).OpenCanvasPrefab<NewsPopup>(prefab.gameObject);
            }
            else
            {
                canvas = CanvasStack.GetInstance(scene).OpenCanvasByDirName<NewsPopup>("Operation");
            }
            
            canvas.Init(onClose);
        }
        #endregion
        [SerializeField] private RectTransform windowRectTransform;
        [SerializeField] private RectTransform emptyMessageTransform;

        [SerializeField] private ButtonEventTrigger okButton;

        [SerializeField] private NewsScrollView scrollView;

        [SerializeField] private ButtonEventTrigger twitterButton;

        [SerializeField] private ButtonEventTrigger youtubeButton;

        /// <summary>
        /// Stored by InitAsync so that Close can run it once the hide finishes.
        /// </summary>
        private Action onClose;

        private static readonly string PopupTitle = "お知らせ";

        private static readonly string RetrieveErrorMessage = "お知らせの取得に失敗しました";

        private static readonly string TwitterURL = "https://twitter.com/example_game";

        private static readonly string YoutubeURL = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";

        public override bool IsModal => true;

        public void Init(Action onClose)
        {
            StartCoroutine(this.InitAsync(onClose));
        }

        IEnumerator InitAsync(Action onClose)
        {
            this.onClose = onClose;

            var window = WindowInstantiater.CreateWindow(windowRectTransform, PopupTitle);
            window.ShowBottomBar(true);

            okButton.onClick.AddListener(Close);

            // Clearing before adding means a repeated Init leaves one handler per button, so each
            // press opens its link once.
            twitterButton.onClick.RemoveAllListeners();
            twitterButton.onClick.AddListener(() => { Application.OpenURL(TwitterURL); });
            youtubeButton.onClick.RemoveAllListeners();
            youtubeButton.onClick.AddListener(() => { Application.OpenURL(YoutubeURL); });

            // スクロールビューの空メッセージの設定
            this.scrollView.SetEmptyScrollViewMessage(emptyMessageTransform, "該当するお知らせはありません");

            // お知らせ情報のロードを待つ
            yield return OneSceneSingletonMonoBehaviour<NewsInfoManager>.Instance.InitAsync(success =>
            {
                // On failure only the empty-list text becomes the retrieval error; the scroll view
                // is still initialized and the popup still shown below, so the error appears when
                // no items are listed.
                if (!success)
                {
                    Debug.Log("InitAsync finish");
                    this.scrollView.SetEmptyScrollViewMessage(emptyMessageTransform, RetrieveErrorMessage);
                }
            }).WithLoading(this, true);

            // ロード後にスクロールビューのInit
            Debug.Log("ScrollView Init");
            // This runs after the yield, so the view starts from the loaded data and requests the
            // All category.
            scrollView.Init(NewsCategory.All);
            Show();
        }

        void Close()
        {
            // The callback is passed to Hide, so it runs when hiding completes rather than
            // immediately.
            Hide(() => this.onClose.SafeCall());
        }
    }
}
