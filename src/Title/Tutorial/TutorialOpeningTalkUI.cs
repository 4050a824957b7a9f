/*
 * Plays the opening talk while tutorial assets download in the background. Start creates one
 * downloader under this canvas and opens a download UI sent behind the canvas stack; Begin loads
 * the first talk, then runs the talk and the download as parallel coroutines and waits for both
 * before the closing talk. If the talk ends first, the download UI is bound to the downloader and
 * brought to the front, so progress shows until the download finishes and hides it.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Download;
using Belretec.Common.Enum;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Title.Tutorial
{
	public class TutorialOpeningTalkUI : UICanvasBehaviour, IAssetDownloadUI
	{
		[SerializeField]
		private AssetsDownloader downloaderPrefab = null;
		[SerializeField]
		private CanvasGroup canvasGroup = null;

		private AssetsDownloader downloader = null;

		private AssetsDownloadUI downloadUI = null;

		private bool isPrepared = false;
		private bool isDownloadFinished = false;

		private static readonly string Dir = "Tutorial";
		public static TutorialOpeningTalkUI Open(UnityEngine.SceneManagement.Scene scene)
		{
			return CanvasStack.GetInstance(scene).OpenCanvasByDirName<TutorialOpeningTalkUI>(Dir);
		}

		protected virtual void Start()
		{
			CreateDownloader(downloaderPrefab);

			downloadUI = AssetsDownloadUI.OpenWithGraphicTips(GraphicTipsType.World);
			downloadUI.BackToCanvasStack();

			isPrepared = true;
		}

		public IEnumerator Begin()
		{
			TutorialOpeningTalkRoot root = GetComponent<TutorialOpeningTalkRoot>();

			if (root != null)
			{
				yield return StartCoroutine(root.InitStartTalk());

				Coroutine coroutineTalk = StartCoroutine(StartTalk(root));
				Coroutine coroutineDownload = StartCoroutine(Download());

				yield return coroutineTalk;
				yield return coroutineDownload;

				yield return root.EndTalk();
			}
		}

		private IEnumerator StartTalk(TutorialOpeningTalkRoot root)
		{
			yield return root.StartTalk();

			if (!isDownloadFinished)
			{
				downloadUI.InitDownloader(downloader);
				downloadUI.FrontToCanvasStack();
			}
		}

		private IEnumerator Download()
		{
			// Waits for Start to create the downloader and download UI, since Begin can be called
			// before Start has run.
			while (!isPrepared)
			{
				yield return null;
			}

			yield return downloader.BeginDownloadTutorial();
			if (downloadUI != null)
			{
				downloadUI.Hide();
			}

			isDownloadFinished = true;
		}


		private void CreateDownloader(AssetsDownloader origin)
		{
			if (downloader == null)
			{
				downloader = Instantiate(origin);
				downloader.transform.SetParent(transform, false);
				downloader.Init(this);
			}
		}

		public void PostInitResources() { }
		public bool IsGaugeVisible { get { return false; } }
		public override bool OnSystemBack() { return false; }
	}
}
