using System.Collections;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Constants;
using Belretec.Tutorial;
using Belretec.Home;
using UnityEngine;
using AssetFileLoaders;
using Belretec.Common.Download;
using Belretec.Network;

namespace Belretec.Title
{
	public class TitleSceneRoot : TitleSingletonMonoBehaviour<TitleSceneRoot>, IAutoCreate
	{
		[SerializeField]
		private TitleSceneVariables variables = null;

		[SerializeField]
		private TitleSceneFacade facade = null;

		[SerializeField]
		private GameObject titleEntrancePrefab = null;

		public TitleSceneVariables Variables { get { return variables; } }
		public TitleSceneFacade Facade { get { return facade; } }

		/// <summary>
		/// Loads the independent singleton scene; Start waits frame by frame until the splash
		/// screen ends, which holds back input during that time.
		/// </summary>
		private void Awake()
		{
			// Without a scene holding them, the variables and the facade are added to this object.
			if (variables == null) variables = gameObject.AddComponent<TitleSceneVariables>();
			if (facade == null) facade = gameObject.AddComponent<TitleSceneFacade>();

			SceneTransitionManager.LoadIndependentSingletonMonoBehavioursScene();
		}

		// HomeScene は TitleScene の下に配置して、読込終了後に TitleScene を閉じるかもしれないので Start
		private IEnumerator Start()
		{
			// スプラッシュが表示されている間はタッチを停止しておく
			while (Application.isShowingSplashScreen) { yield return null; }

			while (!SceneTransitionManager.IsLoadedIndependentSingletonMonoBehavioursScene()) { yield return null; }

			if (SceneTransitionManager.Instance.LoadingScreen != null)
			{
				yield return SceneTransitionManager.Instance.CompleteAndCloseLoadingCR();
			}

			// Any previous session is logged out and caches are cleared before setup, so returning
			// to the title starts from a fresh login.
			NetworkMaster.Instance.Logout();

			CacheCleaner.CleanCaches();

			InitFirstScene();

			// Launch downloads must finish before the common SE are prepared and the entrance
			// opens.
			yield return Facade.InitOnLaunch();

			// 必要な SE はすべて TitleScene 中に Prepare する
			// HomeScene で CommonIcon.Prepare() 等を呼んでおくと遷移時に変なキューイングをしてしまい、
			// 画面遷移のためのリソースが読み込めなくて暗転から戻らなくなることがある
			foreach (var sePath in SoundConst.CommonSEArray)
			{
				sePath.Prepare();
			}

			Entrance();
		}

		private void Entrance()
		{
            // Present when the title is reached after the tutorial, which starts a resource check.
            var downloadArg = SceneTransitionManager.Instance.GetCurrentSceneArg<DownloadAfterTutorialArgument>();
            if (downloadArg.IsDefined)
            {
                TutorialProgressController.Instance.StartResourceCheck(gameObject.scene);
            }

            if (titleEntrancePrefab == null)
			{
				TitleEntranceRoot.Open(gameObject.scene);
			}
			else
			{
				TitleEntranceRoot.OpenByPrefab(gameObject.scene, titleEntrancePrefab);
			}

			// An optional action supplied by whoever moved to this scene, run after the entrance
			// opens.
			var arg = SceneTransitionManager.Instance.GetCurrentSceneArg<TitleSceneArgument>();
			if (arg.IsDefined)
			{
				TitleSceneArgument sceneArgument = arg.Get();
				sceneArgument.actionOnStart.SafeCall();
			}
		}

		public void PlayBGM()
		{
			SoundManager.Instance.ChangeBGMWithoutOverlap(BGMConst.Title);
		}

		private void InitFirstScene()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			NetworkMaster.Instance.Init();
			SceneTransitionManager.Instance.Init(ScenePath.Title);
			SceneTransitionManager.Instance.ApplyCurrentSceneSettings();
		}
	}
}
