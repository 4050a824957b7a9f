/*
 * Runs the quest stage screen. On start it plays one ordered sequence: wait for the loading
 * screen, open the area-select canvas and the header UI, load and sync stage data for the mode,
 * pick the map, then either replay unlock effects on the area view or open the stage-select canvas
 * for the stage the scene was entered with. The isOpenProcessing and isCloseProcessing flags
 * serialize area selections and stage-select closes, and the back button ignores input while
 * either is set. A static field keeps the last viewed map across destroys so a later visit without
 * a scene argument returns to it.
 */
using System.Collections;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.UI.SceneTransition;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.UI.UserStatus;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Tutorial.UI;
using Elrezo;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Quest
{
	/// <summary>
	/// 各ステージを制御するルートクラス
	/// </summary>
	public class StageUIRoot : StageStateMonoBehaviour<StageUIRoot>
	{
		/// <summary>
		/// Static so it outlives this component: OnDestroy writes it, and SetModeAndMap reads it on
		/// a later visit without a scene argument.
		/// </summary>
		static private long? mapIdCache;

		[SerializeField]
		public GameObject stageAreaSelectUIRootPrefab;

		[SerializeField]
		public GameObject stageSelectUIRootPrefab;

		static private long MapIdWhenError = 1;
		/// <summary>
		/// Per-mode default map from QuestModeStorage, keyed by the mode's integer value, or
		/// MapIdWhenError when the mode has no entry; the base class's constant of the same name is
		/// private, so code in this class gets this property.
		/// </summary>
		private long DefaultMapId{
			get{
				var dataOpt = BaseStorage<QuestModeStorage, QuestModeData>.Instance.GetDataById ((int)this.Mode);
				return dataOpt.Map (data => data.defaultMapId).GetOrElse (MapIdWhenError);
			}
		}
		private StageAreaSelectUIRoot areaUIRoot;
		private StageSelectUIRoot stageUIRoot;

		/// <summary>
		/// Each flag is set when its transition starts and cleared in that transition's completion
		/// callback, and starting one transition clears the other flag.
		/// </summary>
		private bool isOpenProcessing = false;
		private bool isCloseProcessing = false;

		private System.Action waitUpdateStateAction;

		/// <summary>
		/// While a battle-result BGM is still current, the new track goes through
		/// ChangeBGMWithoutOverlap; otherwise it is played directly.
		/// </summary>
		public static void StartBGM(ISoundPlayable bgm)
		{
			if (BGMConst.BattleResults.Any(resultBGM => SoundManager.Instance.IsCurrentBGM(resultBGM)))
			{
				SoundManager.Instance.ChangeBGMWithoutOverlap(bgm, 1);
			}
			else
			{
				bgm.Play();
			}
		}

		/// <summary>
		/// Start is overridden so the tab containers are initialized inside the Show sequence
		/// rather than at once. When the sequence ends, the beginner help popup for the mode opens
		/// if needed, with Quest help for modes not listed.
		/// </summary>
		protected override void Start()
		{
			Show().Execute(
				() =>
				{	  
					var type = base.Mode;
					HelpUIName uiName = HelpUIName.Quest;
					switch(type)
					{
					case QuestMode.Normal:
						uiName = HelpUIName.Quest;
						break;
					case QuestMode.Weekday:
						uiName = HelpUIName.QuestWeekday;
						break;
					default:
						Debug.LogError("undefined quest mode");
						break;
					}
					BeginnerHelpPopup.OpenCanvasIfNeed(uiName, gameObject.scene);
				});
		}

		/// <summary>
		/// Order matters: stage data is loaded, synced and updated before SetModeAndMap reads map
		/// open flags through GetMaxMapId. CheckAdditionalEffect is called while the sequence is
		/// built, so it reads the scene argument at that moment.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock Show()
		{
			var animations = new AnimationBlockLibrary.SequentialAnimationCollection();
			animations.Add(this.CoroutineAnimation(WaitForFinishLoadingScreenAnimating()));
			animations.Add(OpenStageAreaSelect());
			animations.Add(OpenHomeUI());
			// Wrapped in a lambda so loading runs at its turn, after the header UI opens.
			animations.Add(() => OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.LoadAllStage(Mode));
			animations.Add(OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.Sync());
			// The argument is evaluated while the sequence is built, so this refresh uses the
			// starting difficulty.
			animations.Add(OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.UpdateState(currentDifficulty));
			animations.Add(SetModeAndMap());
			animations.Add(CheckAdditionalEffect());
			// 各 *倍率ステージ出現 エフェクトを再生しないように、 上記の Sync と UpdateState を実行した後に実行する。
			animations.Add(Init);
			animations.Add(ShowStageAreaSelect());
			animations.Add(ShowAdditionalEffect());
			return animations;
		}
		
		private IEnumerator WaitForFinishLoadingScreenAnimating()
		{
			while (SceneTransitionManager.Instance.IsLoadingScreenAnimating == true)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Later steps such as OpenStageSelectUIRoot, ZoomIn and ShowAdditionalEffect depend on
		/// areaUIRoot being set here.
		/// </summary>
		public AnimationBlockLibrary.AnimationBlock OpenStageAreaSelect()
		{
			return new AnimationBlockLibrary.SingleAnimation(() =>
			{
				areaUIRoot = CanvasStack.GetInstance(gameObject.scene).OpenCanvasPrefab<StageAreaSelectUIRoot>(stageAreaSelectUIRootPrefab);
				areaUIRoot.Init(this);
			});
		}
		
		public AnimationBlockLibrary.AnimationBlock ShowStageAreaSelect()
		{
			return new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				areaUIRoot.Show().Execute(callback);
			});
		}
		
		public AnimationBlockLibrary.AnimationBlock ShowStageSelect(StageArea area, StageGroup group, Stage stage, bool showDeckSelect)
		{
			return new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				stageUIRoot = OpenStageSelectUIRoot();
				stageUIRoot.Init(this, area, group, stage);
				ShowStageSelectAnim(stageUIRoot, true, showDeckSelect).Execute(callback);
			});
		}

		/// <summary>
		/// Both canvases move to the first sibling slot, stage select first and then area, which
		/// leaves area first. The stage canvas gets a higher sorting order than the area canvas so
		/// it draws on top.
		/// </summary>
		private StageSelectUIRoot OpenStageSelectUIRoot()
		{
			var ui = CanvasStack.GetInstance(gameObject.scene).OpenCanvasPrefab<StageSelectUIRoot>(stageSelectUIRootPrefab);
			ui.transform.SetAsFirstSibling();
			areaUIRoot.transform.SetAsFirstSibling();
			ui.canvas.sortingOrder = areaUIRoot.canvas.sortingOrder + 5;
			return ui;
		}

		/// <summary>
		/// Ends the startup sequence in one of three ways: replay unlock effects on the area view
		/// with raycasts blocked, open stage select for the first area holding a group that needs a
		/// clear scenario, or restore the stage named in the scene argument.
		/// </summary>
		public AnimationBlockLibrary.AnimationBlock ShowAdditionalEffect()
		{
			return new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				var argOpt = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<StageSelectSceneArgument>();
				if (ShouldShowStageAreaSelect(argOpt))
				{
					var animations = new AnimationBlockLibrary.SequentialAnimationCollection();
					animations.Add(areaUIRoot.BlockRaycast());
					animations.Add(areaUIRoot.ShowAdditionalEffect());
					animations.Add(areaUIRoot.UnblockRaycast());
					animations.Execute(callback);
					return;
				}

				if (OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasClearStage == true)
				{
					stageUIRoot = OpenStageSelectUIRoot();
					stageUIRoot.Init(this,
						OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.MapList.SelectMany(map => map.areaList).First(area => area.groupList.Any(group => group.isNeedClearScenario)),
						///TRICKY 初期表示する難易度はここで変えられる
						0);
					// The outer callback is invoked without waiting for this animation; its own
					// completion closes the loading screen and clears isOpenProcessing.
					ShowStageSelectAnim(stageUIRoot).Execute(() =>
					{
						OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
						isOpenProcessing = false;
					});
					callback.SafeCall();
					return;
				}

				// The argument is always defined here: for an empty argument,
				// ShouldShowStageAreaSelect returns true unless HasClearStage is set, and the
				// branch above handles that case.
				var arg = argOpt.Get();
				RestoreStageSelect(
					arg.stageId,
					arg.showDeckSelect,
					callback);
			});
		}

		/// <summary>
		/// Checks run in order. A target stage in an unopened or unknown area forces area select. A
		/// deck-select return never does. A newly opened area, difficulty or map, or a cleared
		/// area, forces it. A cleared stage defers to stage select. Otherwise area select shows
		/// only without an argument. E.g. returning from a stage in an open area with nothing
		/// unlocked and showDeckSelect false yields false, so that stage is restored.
		/// </summary>
		private bool ShouldShowStageAreaSelect(Option<StageSelectSceneArgument> argOpt)
		{
			if (argOpt.IsDefined == true)
			{
				var indexOpt = OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.GetIndex(argOpt.Get().stageId);
				if (indexOpt.Map(s => s.group.area.isOpened).GetOrElse(false) == false)
				{
					return true;
				}
			}

			if (argOpt.IsDefined == true && argOpt.Get().showDeckSelect == true)
			{
				return false;
			}

			var isUpdated = 
				OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasNewOpenArea ||
				OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasClearArea ||
				OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasNewOpenDifficulty ||
				OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasNewOpenMap;

			if (isUpdated == true)
			{
				return true;
			}

			if (OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.HasClearStage == true)
			{
				return false;
			}

			if (argOpt.IsEmpty == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// For an unknown stage id this goes straight to the callback, and only the area view stays
		/// shown.
		/// </summary>
		private void RestoreStageSelect(long stageId, bool showDeckSelect, System.Action callback)
		{
			var indexOpt = OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.GetIndex(stageId);
			if (indexOpt.IsDefined == true)
			{
				var index = indexOpt.Get();
				ShowStageSelect(index.area, index.group, index.stage, showDeckSelect).Execute(callback);
			}
			else
			{
				callback();
			}
		}

		/// <summary>
		/// With a scene argument, the map is the one owning the argument stage's area, or the mode
		/// default if any lookup fails. Without one, the cached map is reused only when it belongs
		/// to the current mode, and it is capped at the highest opened map; e.g. cache 4 with max
		/// opened map 3 gives 3.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock SetModeAndMap()
		{
			return new AnimationBlockLibrary.SingleAnimation(() =>
			{
				// 挑戦したステージ情報を取得
				var argOpt = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<StageSelectSceneArgument>();
				if (argOpt.IsDefined)
				{
					currentMapId = BaseStorage<StageStorage, StageData>.Instance
						.GetDataById(argOpt.Get().stageId)
						.FlatMap(stageData => stageData.StageGroupOpt)
						.FlatMap(stageGroupData => stageGroupData.StageAreaOpt)
						.Map(stageAreaData => stageAreaData.mapId)
						.GetOrElse(DefaultMapId);
				}
				else
				{
					if (mapIdCache.HasValue
						&& BaseStorage<StageMapStorage, StageMapData>.Instance.GetDataById(mapIdCache.Value)
							.Map(data => data.questModeId == (int)Mode).GetOrElse(false))
					{
						currentMapId = Mathf.Min((int)mapIdCache.Value, (int)GetMaxMapId());
					}
					else
					{
						currentMapId = GetMaxMapId();
					}
				}
			});
		}

		/// <summary>
		/// Takes the highest id among this mode's maps that are open and have no pending open-map
		/// effect, so a map whose unlock effect has not played is skipped; the per-mode
		/// DefaultMapId is used when none qualify.
		/// </summary>
		private long GetMaxMapId()
		{
			var openedMaps = OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.MapList
				.Where(map => map.data.questModeId == (int)Mode)
				.Where(map => map.isOpened && !map.isNeedOpenMapEffect);

			return openedMaps.Count() > 0 
				? openedMaps.MaxBy(map => map.data.id).data.id
				: DefaultMapId;
		}

		/// <summary>
		/// Only a first clear of the argument stage yields the repository's effect check; any other
		/// case yields an empty block.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock CheckAdditionalEffect()
		{
			var argOpt = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.GetCurrentSceneArg<StageSelectSceneArgument>();
			if (argOpt.IsDefined == true)
			{
				var arg = argOpt.Get();
				if (arg.isFirstClear == true)
				{
					return OneSceneSingletonMonoBehaviour<StageDataRepository>.Instance.CheckAdditionalEffect(Mode, arg.stageId);
				}

				return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
			}

			return AnimationBlockLibrary.AnimationBlock.EmptyAnimation;
		}
		
		private void WaitUpdateState()
		{
			waitUpdateStateAction.SafeCall();
			waitUpdateStateAction = null;
			
			UpdateStateEvent -= WaitUpdateState;
		}
		
		/// <summary>
		/// Symbol loading runs in parallel with the zoom, map load, scenarios, BGM, map show and
		/// appear steps. The battle-ready button stays disabled until after the start effect. With
		/// showDeckSelect the start action fires automatically. With withLoading the loading screen
		/// closes, followed by a 0.5 second wait.
		/// </summary>
		private AnimationBlockLibrary.AnimationBlock ShowStageSelectAnim(StageSelectUIRoot ui, bool withLoading = false, bool showDeckSelect = false)
		{
			var symbolAndArea = new AnimationBlockLibrary.SequentialAnimationCollection();
			symbolAndArea.Add(areaUIRoot.ZoomIn());
			symbolAndArea.Add(ui.LoadAreaMap());
			symbolAndArea.Add(ui.PlayStartScenario());
			symbolAndArea.Add(ui.PlayClearScenario());
			symbolAndArea.Add(ui.PlayStageSelectBGM());
			symbolAndArea.Add(ui.ShowAreaMap());
			symbolAndArea.Add(ui.Appear());

			var parallel = new AnimationBlockLibrary.ParallelAnimationCollection();
			parallel.Add(ui.LoadStageSymbols());
			parallel.Add(symbolAndArea);

			var animations = new AnimationBlockLibrary.SequentialAnimationCollection();
			animations.Add(ui.DisableBattleReadyButton());
			animations.Add(parallel);
			animations.Add(ui.ShowStageSymbols());
			if (showDeckSelect == true)
			{
				animations.Add(new AnimationBlockLibrary.SingleAnimation(() =>
				{
					ui.OnClickStart();
				}));
			}
			if (withLoading == true)
			{
				animations.Add(new AnimationBlockLibrary.SingleAnimation(() =>
				{
					OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CompleteAndCloseLoading();
				}));
				animations.Add(this.WaitForSeconds(0.5f));
			}
			animations.Add(ui.ShowEffectOnStart());
			animations.Add(ui.EnableBattleReadyButton());
			return animations;
		}
		
		private AnimationBlockLibrary.AnimationBlock OpenHomeUI()
		{
			return new AnimationBlockLibrary.SingleAnimation(callback =>
			{
				PlaneParentUIRoot.OpenPlaneParentUIExceptForHomeScene(
					PlaneUIDecider.SimpleDecider(PlaneUIName.Quest),
					gameObject.scene,
					uis =>
					{
						var userStatusUI = uis.UserStatusUI;
						OverwritePlusAction(userStatusUI.RationPlusButton);
						OverwritePlusAction(userStatusUI.GoldPlusButton);
						OverwritePlusAction(userStatusUI.GemPlusButton);
						callback?.Invoke();
					});
			});
		}

		/// <summary>
		/// Replaces the plus-button action so an open stage select is told a popup is showing while
		/// the default action runs; the flag is cleared in that action's callback.
		/// </summary>
		private void OverwritePlusAction(BasePlusButton plusButton)
		{
			plusButton.OverwriteAction((scene,callback) =>
			{
				if(stageUIRoot != null)
					stageUIRoot.SetPopupIsShowing(true);
				plusButton.DefaultAction(scene, () =>
				{
					if(stageUIRoot != null)
						stageUIRoot.SetPopupIsShowing(false);
				});
			});
		}

		public override void OnStageAreaSelected(StageArea area)
		{
			StartCoroutine(OnStageAreaSelectedCR(area));
		}

		/// <summary>
		/// Repeat selections are ignored while an open is running; the new canvas is stored in
		/// stageUIRoot only after its show animation finishes.
		/// </summary>
		private IEnumerator OnStageAreaSelectedCR(StageArea area)
		{
			if (isOpenProcessing == true)
			{
				yield break;
			}

			isCloseProcessing = false;
			isOpenProcessing = true;

			var ui = OpenStageSelectUIRoot();
			ui.Init(this, area, currentDifficulty);
			ShowStageSelectAnim(ui).Execute(() =>
			{
				stageUIRoot = ui;

				isOpenProcessing = false;
			});
		}

		public override void OnStageSelectClosed(StageSelectUIRoot ui)
		{
			StartCoroutine(OnStageSelectClosedCR(ui));
		}

		/// <summary>
		/// Repeat closes are ignored while one is running; stageUIRoot is cleared only after the
		/// area zoom-out finishes, and from then on back presses go to the area view.
		/// </summary>
		private IEnumerator OnStageSelectClosedCR(StageSelectUIRoot ui)
		{
			if (isCloseProcessing == true)
			{
				yield break;
			}

			isOpenProcessing = false;
			isCloseProcessing = true;

			ui.CloseUI();
			areaUIRoot.ZoomOut().Execute(() =>
			{
				stageUIRoot = null;

				isCloseProcessing = false;
			});
		}

		public override void OnShow()
		{
			if (stageUIRoot != null)
			{
				stageUIRoot.SetFrontIsStageSelect(true);
			}
		}

		/// <summary>
		/// Back goes to the innermost open view, stage select if one is stored and otherwise area
		/// select; it is ignored during either transition.
		/// </summary>
		public override void OnClickBackButton()
		{
			if (isCloseProcessing == true)
			{
				Debug.Log("Back is ignored because of CloseProcessing");
				return;
			}

			if (isOpenProcessing == true)
			{
				Debug.Log("Back is ignored becasee of OpenProcessing");
				return;
			}

			if (stageUIRoot != null)
			{
				Debug.Log("Close StageUIRoot");
				stageUIRoot.OnClickBackButton();
			}
			else if (areaUIRoot != null)
			{
				Debug.Log("Close AreaUIRoot");
				areaUIRoot.OnClickBackButton();
			}
		}

		public override void OnClickHomeButton()
		{
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Home, 
				NowLoadingFadeScreen.OpenNowLoadingScreen(true));
		}

		/// <summary>
		/// Saves the viewed map before base teardown so the next visit can restore it.
		/// </summary>
		protected override void OnDestroy()
		{
			mapIdCache = currentMapId;
			base.OnDestroy();
		}
	}
}
