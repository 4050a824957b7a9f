/*
 * Canvas shown before the tutorial's additional asset download. Open pushes the prefab onto the
 * scene's CanvasStack, and Start places a tile-pattern background. The caller then runs Begin as a
 * coroutine. Begin shows a warning dialog and waits for it, runs the download check, and opens the
 * graphic-tips download UI only if the check did not report completion. The system back action is
 * refused.
 */
using UnityEngine;

using Belretec.Common;
using Belretec.Common.Download;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.Enum;

using System.Collections;

using UnityEngine.SceneManagement;
using CanvasStack = Belretec.Common.UI.UICanvas.CanvasStack;


namespace Belretec.Tutorial
{
    /// <summary>
    /// チュートリアル時のリソースチェック表示
    /// </summary>
    public class TutorialResourceCheckUI : UICanvasBehaviour
    {
        [SerializeField] protected CanvasGroup canvasGroup = null;
        [SerializeField] protected RectTransform backgroundTransform = null;
        private static readonly string PrefabPath = "Prefabs/Tutorial/TutorialResourceCheckUI";

        private static readonly string WarningMessage = "これから追加のダウンロードを行います。\n" +
            "容量が大きいため、完了までに時間がかかることがあります。\n" +
            "Wi-Fi環境でのダウンロードをお勧めいたします。";

        [SerializeField] private AssetsDownloadChecker assetsDownload = null;

        [SerializeField] private TilePatternBackground tilePatternBackgroundPrefab = null;

        private Title.Tutorial.AssetsDownloadUI downloadUI = null;

        /// <summary>
        /// リソースチェックUI表示
        /// </summary>
        public static TutorialResourceCheckUI Open(UnityEngine.SceneManagement.Scene scene)
        {
            TutorialResourceCheckUI ui = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<TutorialResourceCheckUI>(PrefabPath);

            // The download UI is opened by Begin only when a download is needed.

            return ui;
        }

        protected virtual void Start()
        {
            // Creates the card-style tile background under backgroundTransform.
            var card = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
        }

        /// <summary>
        /// Steps run strictly in order: the dialog must finish before the check starts, and the
        /// download UI waits on the check's result.
        /// </summary>
        public IEnumerator Begin()
        {
            // 追加ダウンロード前に警告メッセージを表示
            var param = CommonDialog.GetPopUpParameter(WarningMessage);
            // Enlarged dialog size for the three-line warning message.
            param.windowSize = new Vector2(1300.0f, 650.0f);
            yield return CommonDialog.OpenDialogCR(param, gameObject.scene);

            // ダウンロード必要なリソースのチェック
            bool isCompleted = false;
            yield return StartCoroutine(assetsDownload.CheckAll((ret) =>
            {
                isCompleted = ret;
            }));

            // ダウンロード未完了の場合はダウンロードUI表示
            if (!isCompleted)
            {
                downloadUI = Title.Tutorial.AssetsDownloadUI.OpenWithGraphicTips(GraphicTipsType.All);
                yield return downloadUI.Begin();
            }
        }

        /// <summary>
        /// システムの戻る操作は拒否
        /// </summary>
        public override bool OnSystemBack()
        {
            return false;
        }
    }
}
