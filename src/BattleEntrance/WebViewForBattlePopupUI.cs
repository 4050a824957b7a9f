/*
 * Modal popup that shows a URL in a web view panel sized to a fixed 1408 by 880 frame, scaled from
 * a 1920 wide layout. OpenCanvas opens the prefab from its directory and calls Init, which binds
 * the close button and loads the page once the canvas has been shown. Close unloads the page
 * before hiding.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.BattleEntrance
{
	public class WebViewForBattlePopupUI :
		AnimationUICanvasBehaviour
	{
		[SerializeField]
		private WebViewPanel webViewPanel;

		[SerializeField]
		private RectTransform frameRectTransform;

		[SerializeField]
		private ButtonEventTrigger closeButton;

		[SerializeField]
		private int windowMarginTop;
		[SerializeField]
		private int windowMarginLeft;
		[SerializeField]
		private int windowMarginRight;
		[SerializeField]
		private int windowMarginBottom;
		private static string PrefabDir = "BattleEntrance";

		public static void OpenCanvas(string url, Scene scene)
		{
			var webViewCanvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<WebViewForBattlePopupUI>(PrefabDir);
			webViewCanvas.Init(url);
		}

		public void Init(string url)
		{
			// Clearing the listeners first keeps a repeated Init from adding Close twice.
			closeButton.onClick.RemoveAllListeners();
			closeButton.onClick.AddListener(Close);
			canvasSwitch.Hide(true);
			canvasSwitch.Show(false, () =>
			{
				gameObject.SetActive(true);
				// Here rate is the panel width in pixels. For example, on a 1920 by 1080 screen
				// the width is 1408 and the height is 880, so top and bottom are (1080 - 880) / 2
				// = 100 and left and right are (1920 - 1408) / 2 = 256.
				var rate = Screen.width*1408f/1920f;
				var height = 880 * rate / 1408f;
				int joint = 0;
				webViewPanel.top = (int)(Screen.height - height)/2 - joint;
				webViewPanel.bottom = (int)(Screen.height - height) / 2 + joint;
				webViewPanel.left = (int)(Screen.width - rate)/2;
				webViewPanel.right = (int)(Screen.width - rate)/2;
				webViewPanel.Load(url);
			});
		}

		private void Close()
		{
			// The page is unloaded before the popup is hidden.
			webViewPanel.Unload();
			this.Hide();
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
