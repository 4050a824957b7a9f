/*
 * Drives the title scene's launch and start flow. InitOnLaunch marks the preload and tutorial
 * downloads done when the tutorial controller says they aren't needed, and otherwise downloads
 * them behind a preparation screen. DoNext confirms the account through policy acceptance or a
 * take-over, then either continues the unfinished tutorial or downloads all assets, logs in and
 * pushes the Home scene. Each step's progress lives in a TitleProcedureState on TitleSceneRoot's
 * variables, so a step already checked or completed is skipped on later calls. isCanceled is
 * shared between DoNext and the confirmation coroutines that set it.
 */
using System;
using System.Collections;
using Elrezo;
using Belretec.Common;
using Belretec.Common.Download;
using Belretec.Common.Notifications;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Constants;
using Belretec.Common.HandingOver;
using Belretec.Home;
using Belretec.Network;
using Belretec.Tutorial;
using Belretec.Title.Tutorial;
using UnityEngine;

namespace Belretec.Title
{
    public class TitleSceneFacade : MonoBehaviour
    {
		[SerializeField]
		private UserPolicyConfirmChecker userPolicyConfirm = null;
		[SerializeField]
		private AssetsDownloadChecker assetsDownload = null;
		[SerializeField]
		private GameObject launchPreparationUIPrefab = null;

        /// <summary>
        /// Set when the tutorial reports its step done, or right after the home login coroutine is
        /// started, before the login itself ends.
        /// </summary>
        private bool isCompleted = false;
		/// <summary>
		/// Cleared at the start of each DoNext and set by any cancel path in ConfirmUser,
		/// UserPolicy or TakeOver; DoNext stops as soon as it finds it set.
		/// </summary>
		private bool isCanceled = false;

		public bool IsCompleted { get { return isCompleted; } }

		private void Awake()
		{
			// Without a scene holding them, the checkers are added to this object.
			if (userPolicyConfirm == null) userPolicyConfirm = gameObject.AddComponent<UserPolicyConfirmChecker>();
			if (assetsDownload == null) assetsDownload = gameObject.AddComponent<AssetsDownloadChecker>();
		}

		/// <summary>
		/// The tutorial state moves from None to TutorialOpening only when a download pass ran; the
		/// early exit below skips that update.
		/// </summary>
		public IEnumerator InitOnLaunch()
		{
            if (!TutorialProgressController.Instance.IsNeedPreloadDownload())
            {
                TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.SetCompleted();
            }
            if (!TutorialProgressController.Instance.IsNeedTutorialDownload())
            {
                TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.SetCompleted();
            }
            if (TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.IsCompleted() &&
                TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.IsCompleted())
			{
				yield break;
			}

			yield return AssetsDownloadOnLaunch();

			TutorialState state = BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance.GetCurrentState();
			if (state == TutorialState.None)
			{
				BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance.UpdateState(TutorialState.TutorialOpening);
			}
		}

		public IEnumerator DoNext(System.Action onCancel)
		{
			isCanceled = false;

			yield return ConfirmUser(onCancel);

			if (isCanceled)
			{
				yield break;
			}

			var storage = BaseLocalStorage<TutorialStatusStorage, TutorialStatusData>.Instance;
			// An unfinished tutorial goes on to the next tutorial step instead of the asset
			// download and login.
			if (!storage.GetTutorialStatusData().isCompleted)
			{
				yield return TutorialProgressController.Instance.NextTutorial(
					gameObject.scene,
					() =>
					{
						isCompleted = true;
					});
			}
			else
			{
				yield return AssetsDownload(onCancel);

				if (isCanceled)
				{
					yield break;
				}

				// GoHome is started without waiting, so DoNext returns and isCompleted is true
				// while the login is still running.
				StartCoroutine(GoHome(onCancel));

				isCompleted = true;
			}
		}

        /// <summary>
        /// A failed login opens a common dialog with a failure message and passes onCancel to it.
        /// </summary>
        private IEnumerator GoHome(Action onCancel)
        {
            yield return StartCoroutine(NetworkMaster.Instance.Login(
                        OnLoginSuccess,
                        () => CommonDialog.OpenDialog("ログインに失敗しました", gameObject.scene, onCancel)));
        }

        private void OnLoginSuccess()
		{
			NotificationManager.Instance.Init();
			// Logs the time since startup in milliseconds, formatted with three decimals.
			Debug.LogWarning("### " + GetType().Name + " - Start Transition To Title: " + (Time.realtimeSinceStartup * 1000).ToString("n3"));
			SceneTransitionManager.Instance.PushScene(ScenePath.Home, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(), new HomeSceneArgument(new PlaneUIDeciderHomeEntranceOrLoginBonus(new Home.UI.HomeEntrance.HomeEntranceUIArgument(true))));
		}

		private IEnumerator AssetsDownloadOnLaunch()
		{
			if (!TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.IsCompleted()
			|| !TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.IsCompleted())
			{
				LaunchPreparationUI ui = launchPreparationUIPrefab == null ?
					LaunchPreparationUI.Open(gameObject.scene) :
					LaunchPreparationUI.OpenByPrefab(gameObject.scene, launchPreparationUIPrefab);

				yield return new WaitForEndOfFrame();

				// Only states still Empty are checked, so a state already marked completed by
				// InitOnLaunch skips both its check and its download.
				if (TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.IsEmpty())
				{
					yield return StartCoroutine(assetsDownload.CheckPreload(ret =>
					{
						TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.Update(ret);
					}));
				}
				if (TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.IsEmpty())
				{
					yield return StartCoroutine(assetsDownload.CheckTutorial(ret =>
					{
						TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.Update(ret);
					}));
				}

				// Preload downloads before tutorial; each uncompleted state runs its own
				// downloader call through the shared UI and is then marked completed.
				if (TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.IsUncompleted())
				{
					yield return ui.Begin(downloader => downloader.BeginDownloadPreload());
					TitleSceneRoot.Instance.Variables.preloadAssetsDownloaded.SetCompleted();
				}
				if (TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.IsUncompleted())
				{
					yield return ui.Begin(downloader => downloader.BeginDownloadTutorial());
					TitleSceneRoot.Instance.Variables.tutorialAssetsDownloaded.SetCompleted();
				}

				ui.CloseCanvas();
			}
		}

		/// <summary>
		/// The policy check runs only while the state is Empty; the account screen opens only if
		/// the result is uncompleted, and the coroutine polls every frame until its callback fires.
		/// </summary>
		private IEnumerator ConfirmUser(Action onCancel)
		{
			if (TitleSceneRoot.Instance.Variables.userPolicyAccepted.IsEmpty())
			{
				yield return StartCoroutine(userPolicyConfirm.Check(ret =>
				{
					TitleSceneRoot.Instance.Variables.userPolicyAccepted.Update(ret);
				}));
			}

			if (TitleSceneRoot.Instance.Variables.userPolicyAccepted.IsUncompleted())
			{
				bool isFinished = false;
				// Starts as Cancel, and the default branch below also cancels, so any unexpected
				// result stops DoNext.
				AccountResult result = AccountResult.Cancel;
				AccountUI.Open(gameObject.scene, r =>
				{
					isFinished = true;
					result = r;
				});

				while (!isFinished)
				{
					yield return null;
				}

				switch (result)
				{
					case AccountResult.CreateNewAccount:
						yield return StartCoroutine(UserPolicy(onCancel));
						break;
					case AccountResult.TakeOver:
						yield return StartCoroutine(TakeOver(onCancel));
						break;
					case AccountResult.Cancel:
					default:
						onCancel.SafeCall();
						isCanceled = true;
						break;
				}
			}
		}

		/// <summary>
		/// AlreadyAccepted and Accept both mark the policy accepted; Reject or any other result
		/// cancels. The callback sets the finish flag, so the loop exits on the next frame.
		/// </summary>
		private IEnumerator UserPolicy(Action onCancel)
		{
			var isFinished = false;

			UserPolicyConfirmUI.Open(gameObject.scene, result =>
			{
				isFinished = true;

				switch (result)
				{
					case UserPolicyResult.AlreadyAccepted:
					case UserPolicyResult.Accept:
						TitleSceneRoot.Instance.Variables.userPolicyAccepted.SetCompleted();
						break;
					case UserPolicyResult.Reject:
					default:
						onCancel.SafeCall();
						isCanceled = true;
						break;
				}
			});

			while (!isFinished)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Every result, including Success, ends the current attempt through onCancel. A completed
		/// take-over only marks the policy as accepted, so the next attempt skips the account
		/// screen.
		/// </summary>
		private IEnumerator TakeOver(Action onCancel)
		{
			var isFinished = false;

			HandingOverManager.GetInstance(gameObject.scene).SetHandingOverDestinationDevice(result =>
			{
				if (result == HandingOverResult.Success)
				{
					TitleSceneRoot.Instance.Variables.userPolicyAccepted.SetCompleted();
				}

				onCancel.SafeCall();
				isCanceled = true;

				isFinished = true;
			});

			while (!isFinished) { yield return null; }
		}

		private IEnumerator AssetsDownload(Action onCancel)
		{
            if (TitleSceneRoot.Instance.Variables.assetsDownloaded.IsEmpty())
			{
				// The indicator started here is finished inside the CheckAll result callback,
				// together with storing the result.
				var processingInfo = ProcessingIndicatorController.Instance.StartProcessing();
				yield return StartCoroutine(assetsDownload.CheckAll(ret =>
				{
					ProcessingIndicatorController.Instance.FinishProcessing(processingInfo);
                    TitleSceneRoot.Instance.Variables.assetsDownloaded.Update(ret);
				}));
			}

			if (TitleSceneRoot.Instance.Variables.assetsDownloaded.IsUncompleted())
			{
				// Downloads with tips of every graphic type, marks the state completed and hides
				// the UI afterwards.
				var ui = AssetsDownloadUI.OpenWithGraphicTips(Common.Enum.GraphicTipsType.All);

				yield return ui.Begin();
                TitleSceneRoot.Instance.Variables.assetsDownloaded.SetCompleted();

				ui.Hide();
			}
		}
	}
}
