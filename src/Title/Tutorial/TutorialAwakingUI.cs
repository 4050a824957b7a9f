/*
 * Shows the tutorial awaking screen, then hands over to first-captain selection. Open starts an
 * asynchronous background sprite load and sets the canvas alpha to 0; Begin waits for that load to
 * report, fades the canvas in, plays the awaking talk to its end, saves the SelectFirstCaptain
 * state and runs the controller's first-captain step. The ready flag is set whether or not a
 * sprite arrived.
 */
using System.Collections;
using AssetFileLoaders;
using Belretec.Common;
using Belretec.Tutorial;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage.Local;
using Elrezo;

namespace Belretec.Title.Tutorial
{
	public class TutorialAwakingUI : UICanvasBehaviour
	{
		[SerializeField]
		private Image backgroundImage = null;

		[SerializeField]
		private CanvasGroup canvasGroup = null;

		private static readonly string BackgroundFilePath = "Home/Background/TutorialBackground/TutorialBackground";

		private static readonly string Dir = "Tutorial";
		public static TutorialAwakingUI Open(UnityEngine.SceneManagement.Scene scene)
		{
			TutorialAwakingUI ui = CanvasStack.GetInstance(scene).OpenCanvasByDirName<TutorialAwakingUI>(Dir);
			ui.Init();
			ui.canvasGroup.alpha = 0;
			return ui;
		}

		private bool isPrepere = false;

		public void Init()
		{
			LoadImage(BackgroundFilePath);
		}

		public void LoadImage(string path)
		{
			StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(path, opt =>
			{
				// Image 部分 (LoadImage) のみ成功失敗に関わらずにプロジェクトが完走する
				if (opt.IsDefined)
				{
					backgroundImage.sprite = opt.Get();
				}

				isPrepere = true;
			}));
		}

		public IEnumerator Begin()
		{
			while (!isPrepere) { yield return null; }

			// Eight frames of alpha 0, 1/7, 2/7 up to 1 at i = 7, so the fade ends fully opaque.
			for (int i = 0; i <= 7; i++)
			{
				canvasGroup.alpha = Mathf.Lerp(0f, 1f, i / 7f);
				yield return null;
			}

			TutorialAwakingTalkUI ui = TutorialAwakingTalkUI.Open(gameObject.scene);
			yield return StartCoroutine(ui.Begin());

			BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance.UpdateState(TutorialState.SelectFirstCaptain);
			yield return TutorialProgressController.Instance.StartSelectFirstCaptain(gameObject.scene);
		}

		public override bool OnSystemBack() { return false; }
	}
}
