/*
 * Opens a full-screen canvas from Prefabs/Common/UI/<T's class name> on a scene's CanvasStack and
 * builds its decorations under parentTransform: two side pillars, a title bar, and back and home
 * buttons. Open and OpenUsingTitleImage store the title or image path and both callbacks on the
 * new instance before calling Init, because ShowTitle reads them. Back and home clicks run the
 * stored callbacks. Stack notifications are raised again as the public events onInfrontEvent,
 * onBehindEvent and onSystemBackEvent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;

namespace Belretec.Common.UI.UICanvas
{
    /// <summary>
    /// 画面左右にパイラーを付け、タイトルバーを付け、戻るボタンを配置したUIを表示するスタックユーティリティクラス
    /// </summary>
    public class CoverPillarsUICanvas<T> : UICanvasBehaviour, IBackButtonOwner, IHomeButtonOwner where T : CoverPillarsUICanvas<T>
    {
        private const string PrefabDir = "Common/UI";

        [SerializeField]
        protected Transform parentTransform;

        protected string title;
        protected string titleImagePath;

        protected System.Action onBackButton;
        protected System.Action onHomeButton;

        /// <summary>
        /// T fixes both the prefab name and the concrete type returned.
        /// </summary>
        public static T Open(string title, Scene scene, System.Action onBackButton, System.Action onHomeButton)
        {
            var result = CanvasStack.GetInstance(scene).OpenCanvasByDirName<T>(PrefabDir);
            result.title = title;
            result.onBackButton = onBackButton;
            result.onHomeButton = onHomeButton;
            result.Init();
            return result;
        }

        public static T OpenUsingTitleImage(string titleImagePath, Scene scene, System.Action onBackButton, System.Action onHomeButton)
        {
            var result = CanvasStack.GetInstance(scene).OpenCanvasByDirName<T>(PrefabDir);
            result.titleImagePath = titleImagePath;
            result.onBackButton = onBackButton;
            result.onHomeButton = onHomeButton;
            result.Init();
            return result;
        }

        protected virtual void Init()
        {
            ShowPiller();

            ShowTitle();

            ShowBackButton();
            ShowHomeButton();
        }

        public void ShowPiller()
        {
            CommonUIInstantiater.LeftFullScreenPillar(parentTransform);
            CommonUIInstantiater.RightFullScreenPillar(parentTransform);
        }

        public void ShowTitle()
        {
            // A non-blank image path wins over the text title.
            if (!titleImagePath.IsNullOrWhiteSpace())
            {
                CommonUIInstantiater.TitleBarByImagePath(parentTransform, titleImagePath, string.Empty);
            }
            else
            {
                CommonUIInstantiater.TitleBarByString(parentTransform, title, string.Empty);
            }
        }

        public void ShowBackButton()
        {
            CommonUIInstantiater.BackButton(parentTransform, this);
        }

        public void ShowHomeButton()
        {
            CommonUIInstantiater.HomeButton(parentTransform, this);
        }

        public virtual void ClickBackButton()
        {
            onBackButton.SafeCall();
        }

        public void ClickHomeButton()
        {
            onHomeButton.SafeCall();
        }

        public event System.Action onInfrontEvent, onBehindEvent;

        public override void OnCanvasBehind()
        {
            onBehindEvent.SafeCall();
        }

        public override void OnCanvasInfront()
        {
            onInfrontEvent.SafeCall();
        }

        public event System.Action onSystemBackEvent;

        /// <summary>
        /// Returning false tells CanvasStack.ProcessBackKey not to close this canvas, so Escape
        /// only raises onSystemBackEvent.
        /// </summary>
        public override bool OnSystemBack()
        {
            onSystemBackEvent.SafeCall();
            return false;
        }
    }
}
