/*
 * Runs the tutorial as a state machine. It reads the stored tutorial state, starts the matching
 * step, reports progress to the server, and fills the client caches with tutorial card and user
 * data before each scene change. NextTutorial is the entry point: UI steps are yielded inline so
 * the caller resumes when they end, while scene-changing steps start a transition and then call
 * the stop callback. Nearly every step first calls SendProgress without waiting for its reply. The
 * last steps set the state to CreateUser, sign up if needed, and push the Home scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Belretec.Battle;
using static Belretec.Battle.Square;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Notifications;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.SceneTransition;
using Belretec.Home;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Home.Tutorial;
using Belretec.Summon.Effect.Tutorial;
using Belretec.Tutorial.FirstCharacter;
using Belretec.Tutorial.UI;
using Belretec.Title;
using Belretec.Title.Tutorial;
using Belretec.User;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Tutorial
{
	public class TutorialProgressController
	{
		/// <summary>
		/// The instance is created eagerly, and the private constructor below keeps this the only
		/// instance.
		/// </summary>
		private static TutorialProgressController instance = new TutorialProgressController();
		public static TutorialProgressController Instance {
			get {
				return instance;
			}
		}

		private TutorialProgressController ()
		{
		}

		/// <summary>
		/// True for any state whose integer value is below 70. A state with value 10 gives true
		/// here but false from IsNeedTutorialDownload, whose bounds are exclusive at both ends (11
		/// through 69).
		/// </summary>
		public bool IsNeedPreloadDownload ()
		{
			var state = TutorialStatusStorage.Instance.GetCurrentState ();
			return (int)state < 70;
		}

		public bool IsNeedTutorialDownload ()
		{
			var state = TutorialStatusStorage.Instance.GetCurrentState ();
			return 10 < (int)state && (int)state < 70;
		}

		/// <summary>
		/// The state and first captain are read once, at the start. The first four cases yield a
		/// coroutine and never call stop, so the caller keeps control when the UI finishes. Every
		/// other case hands control to a scene change or to the resource-check coroutine, then
		/// calls stop so the caller stops advancing.
		/// </summary>
		public IEnumerator NextTutorial (Scene scene, Action stop)
		{
			var currentState = TutorialStatusStorage.Instance.GetCurrentState ();
			// Only the summon, battle and composition cases use this value, but it is read for
			// every state.
			var firstCaptain = TutorialStatusStorage.Instance.GetFirstCaptain ();

			switch (currentState) {
			case TutorialState.TutorialOpening:
				yield return StartTutorialOpening (scene);
				break;
			case TutorialState.InputName:
				yield return StartInputName (scene);
				break;
			case TutorialState.TutorialAwaking:
				yield return StartTutorialAwaking (scene);
				break;
			case TutorialState.SelectFirstCaptain:
				yield return StartSelectFirstCaptain (scene);
				break;
			case TutorialState.TutorialSummon:
				StartTutorialSummon (firstCaptain);
				stop.SafeCall ();
				break;
			case TutorialState.TutorialBattle:
				StartBattleTutorial (firstCaptain);
				stop.SafeCall ();
				break;
			case TutorialState.TutorialComposition:
				StartTutorialComposition (firstCaptain);
				stop.SafeCall ();
				break;
			case TutorialState.ResourceCheck:
				StartResourceCheck(scene);
				stop.SafeCall();
				break;
			case TutorialState.CreateUser:
				PassImmigration ();
				stop.SafeCall ();
				break;
			default:
				// An unknown state shows an error dialog and waits for it to close before calling
				// stop.
				yield return CommonDialog.WaitDialog ("不正なステータスです", scene);
				stop.SafeCall ();
				break;
			}
		}

		public IEnumerator StartTutorialOpening (Scene scene)
		{
			// SendProgress only starts the request, so the UI opens without waiting for a reply; a
			// failed send just logs a warning.
			SendProgress ();
			var ui = TutorialOpeningUICanvas.Open (scene);
			yield return ui.Begin ();
		}

		public IEnumerator StartInputName (Scene scene)
		{
			SendProgress ();
			// When no user needs creating, the coroutine ends at once without opening any UI.
			if (CreateUserUI.IsNeedCreateUser ()) {
				var ui = CreateUserUI.Open (scene);
				// Saves the entered name to local tutorial status; CreateBattleTutorialArgument
				// later reads it as the player's name in battle.
				ui.SetCreateUserCallback((name) => {
					var statusData = TutorialStatusStorage.Instance.GetTutorialStatusData();
					statusData.userName = name;
					statusData.Save();
				}, null);
				yield return ui.Begin ();
				ui.CloseCanvas ();
			}
		}

		public IEnumerator StartTutorialAwaking (Scene scene)
		{
			SendProgress ();
			var ui = TutorialAwakingUI.Open (scene);
			yield return ui.Begin ();
		}

		public IEnumerator StartSelectFirstCaptain (Scene scene)
		{
			SendProgress ();
			// The lambda captures this local. The loop polls once per frame until the canvas
			// callback sets it, so the coroutine never ends if the callback is never invoked.
			bool isCompleted = false;
			FirstCharacterUICanvas.Open (scene, (int firstCaptain, long cardId) => {
				var statusData = TutorialStatusStorage.Instance.GetTutorialStatusData();
				statusData.firstCaptain = firstCaptain;
				statusData.firstCaptainCardId = cardId;
				statusData.Save();
				isCompleted = true;
			});
			while (!isCompleted) {
				yield return null;
			}
		}

		public void StartTutorialSummon (FirstCaptain firstCaptain)
		{
			SendProgress ();
			var arg = new TutorialSummon ();
			arg.firstCaptain = firstCaptain;
			arg.drawGachaResponseDummyInfo = CreateTutorialDrawGachaResponseInfo (firstCaptain);
			// The summon effect scene receives a prebuilt gacha result, so the tutorial draw does
			// not request a result from the server.
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene (ScenePath.SummonEffect, NowLoadingFadeScreen.OpenNowLoadingScreen (true), arg);
		}

		/// <summary>
		/// Builds a gacha result holding exactly one reward: the captain's card as owned before the
		/// battle. The card's exp is cast to int for TreasureCardInfo, and the same owned card info
		/// is attached to the reward.
		/// </summary>
		private DrawGachaResponseInfo CreateTutorialDrawGachaResponseInfo (FirstCaptain firstCaptain)
		{
			var ownedCardInfo = TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoBeforeBattle (firstCaptain);
			var treasureCard = new TreasureCardInfo (ownedCardInfo.cardId, (int)ownedCardInfo.exp, ownedCardInfo.rarityPoint);
			var treasure = new TreasureInfo (
				               3,
				               0,
				               1,
				               treasureCard,
				               null,
				               null);
			var rewardTreasure = new RewardTreasureInfo (treasure, false, null, ownedCardInfo);
			var gachaInfo = new GachaTreasureInfo (new List<RewardTreasureInfo> { rewardTreasure });
			return new DrawGachaResponseInfo (gachaInfo, new List<GachaStatusInfo> (), null);
		}

		public void StartBattleTutorial (FirstCaptain firstCaptain)
		{
			SendProgress ();
			// The owned-card cache is replaced before the battle scene loads, so the battle reads
			// the tutorial deck's cards.
			CacheDummyInfosForBattle (firstCaptain);
			var arg = CreateBattleTutorialArgument (firstCaptain);

			SceneTransitionManager.Instance.TwinPrepareAndSwapScene (
				ScenePath.Battle,
				NowLoadingFadeScreen.OpenNowLoadingScreen (true),
				arg,
				null,
				() => {
					// Runs after the swap finishes: twin mode ends first, then the BattleStarter
					// found in the loaded scene gets PostLoad.
					SceneTransitionManager.Instance.ExitTwinMode ();
					GameObject.FindObjectOfType<BattleStarter>().PostLoad();
				}
			);
		}

		/// <summary>
		/// The self deck comes from the tutorial deck storage and the player name from saved
		/// status. The opponent placements and captains come from the formation and opponent-deck
		/// storages.
		/// </summary>
		private BattleSceneArgumentTutorial CreateBattleTutorialArgument (FirstCaptain firstCaptain)
		{
			var selfCardInfo = TutorialDeckCardStorage.Instance.GetDeckCardInfo (firstCaptain);
			var masterData = TutorialStatusStorage.Instance.GetTutorialStatusData ();
			var arg = new BattleSceneArgumentTutorial ();
			arg.stageId = 0L;
			arg.statusId = 0L;
			arg.selfDeck = new DeckInfo (1L, "仮データ", 1L, selfCardInfo);
			arg.battleType = BattleType.Tutorial;
			arg.playerIsLeft = true;
			arg.selfName = masterData.userName;
			arg.opponentName = "名も知らぬ大将";
			arg.opponentInitPlacements = GetOpponentInitPlacements ();
			arg.opponentCaptainInfos = TutorialBattleOpponentDeckStorage.Instance.GetBattleCaptainInfosByFirstCaptain (firstCaptain);
			arg.firstCaptain = firstCaptain;
			arg.aiParameterId = 11L;
			// Uses the tutorial turn time when one is stored; with no entry, the turn time is 8.
			arg.turnTime = SpecificTurnTimeStorage.Instance.GetDataByBattleType(BattleType.Tutorial).Map((a) => a.turnTime).GetOrElse(8);
			arg.decideButtonEnabled = true;

			// Only the first Leader (red) entry is looked at; if its card or hero data is missing the
			// loop stops and the placeholder name is kept.
			foreach (var captainInfo in arg.opponentCaptainInfos) {
				if (UnitColor.Red != captainInfo.color) {
					continue;
				}

				var card = CardStorage.Instance.GetDataById(captainInfo.cardId);
				if (card.IsEmpty) {
					break;
				}
				if (card.Get().HeroData.IsEmpty) {
					break;
				}
				arg.opponentName = card.Get().HeroData.Get().mainName;
				break;
			}
			return arg;
		}

		private Dictionary<UnitColor, SquareLoc> GetOpponentInitPlacements ()
		{
			// チュートリアルの相手デッキは常に配置定義IDが1
			var positions = new Dictionary<UnitColor, SquareLoc>();
			// Yellow takes index 3 and Green takes index 2, so colors do not follow the order of
			// the default positions. The result must hold entries at indices 0 through 4.
			var dic = FormationPositionStorage.Instance.GetDefaultPositions(1L);
			positions.Add(UnitColor.Red, GetFormationPosition(dic[0]));
			positions.Add(UnitColor.Blue, GetFormationPosition(dic[1]));
			positions.Add(UnitColor.Yellow, GetFormationPosition(dic[3]));
			positions.Add(UnitColor.Green, GetFormationPosition(dic[2]));
			positions.Add(UnitColor.Cyan, GetFormationPosition(dic[4]));
			return positions;
		}

		private SquareLoc GetFormationPosition(FormationPositionData data)
		{
			return new SquareLoc(data.x, data.y);
		}

		public void StartTutorialComposition (FirstCaptain firstCaptain)
		{
			SendProgress ();
			// The cached cards (post-battle cards plus rewards), user info and user status must be
			// in place before the Home scene reads them.
			CacheDummyInfosForComposition (firstCaptain);
			var arg = CreateHomeSceneArgumentForComposition (firstCaptain);
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene (ScenePath.Home, NowLoadingFadeScreen.OpenNowLoadingScreen (true), arg);
		}

		private HomeSceneArgument CreateHomeSceneArgumentForComposition (FirstCaptain firstCaptain)
		{
			// The Home scene opens on the HomeEntrance plane, and firstCaptain marks it as the
			// tutorial variant.
			var arg = new HomeSceneTutorialArgument (new PlaneUISimpleDecider (PlaneUIName.HomeEntrance));
			arg.firstCaptain = firstCaptain;
			return arg;
		}

		/// <summary>
		/// Resolves the captain from stored status, so callers outside this flow need not pass it.
		/// </summary>
		public OwnedCardInfo GetCompositionNewTargetOwnedCardInfo ()
		{
			return GetCompositionNewTargetOwnedCardInfo (TutorialStatusStorage.Instance.GetFirstCaptain ());
		}

		public OwnedCardInfo GetCompositionNewTargetOwnedCardInfo (FirstCaptain firstCaptain)
		{
			return TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoAfterComposition (firstCaptain);
		}

		/// <summary>
		/// Each cache method replaces the same owned-card, user and status caches. Whichever runs
		/// last decides what the client shows, so the evolution steps must run in order.
		/// </summary>
		public void CacheDummyInfosForEvolution ()
		{
			CacheDummyInfosForEvolution (TutorialStatusStorage.Instance.GetFirstCaptain ());
		}

		public OwnedCardInfo GetEvolutionNewTargetOwnedCardInfo ()
		{
			return GetEvolutionNewTargetOwnedCardInfo (TutorialStatusStorage.Instance.GetFirstCaptain ());
		}

		public OwnedCardInfo GetEvolutionNewTargetOwnedCardInfo (FirstCaptain firstCaptain)
		{
			return TutorialDeckCardStorage.Instance.GetCaptainOwnedCardInfoAfterEvolution (firstCaptain);
		}

		public void CacheDummyInfosForEvolutionResult ()
		{
			CacheDummyInfosForEvolutionResult (TutorialStatusStorage.Instance.GetFirstCaptain ());
		}

		public void StartResourceCheckInTitleScene()
		{
			var arg = new DownloadAfterTutorialArgument();
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Title, NowLoadingFadeScreen.OpenNowLoadingScreen(true), arg);
		}

		/// <summary>
		/// The coroutine runs on the shared CoroutineRunner, so it continues after NextTutorial
		/// calls stop right after this method returns.
		/// </summary>
		public void StartResourceCheck(Scene scene)
		{
			CoroutineRunner.Instance.SafeStartCoroutine(StartResourceCheckCR(scene));
		}

		private IEnumerator StartResourceCheckCR(Scene scene)
		{
			SendProgress();
			var ui = TutorialResourceCheckUI.Open(scene);
			// Begin waits until the scene transition has finished.
			while (SceneTransitionManager.Instance.IsTransitioning)
			{
				yield return null;
			}
			yield return ui.Begin();
			// The state is saved as CreateUser before sign-up. If sign-up fails and the title
			// scene reloads, NextTutorial then goes straight to PassImmigration and skips the
			// resource check.
			TutorialStatusStorage.Instance.UpdateState(TutorialState.CreateUser);
			PassImmigration();
		}

		private void PassImmigration ()
		{
			// Sign-up success marks the tutorial completed, initializes notifications and goes
			// Home; failure replaces the current scene with Title. An already logged-in user goes
			// Home without the completion update.
			NetworkMaster.Instance.CleanManager ();
			if (!NetworkMaster.Instance.IsLogin) {
				UserConductor.Instance.SignUp ((() => {
					TutorialStatusStorage.Instance.UpdateStateCompleted ();
					NotificationManager.Instance.Init ();
					GoHome ();
				}), () => {
					OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ForceReplaceScene (ScenePath.Title);
				});
			} else {
				GoHome ();
			}
		}

		private void GoHome ()
		{
			// The decider picks between the home entrance and the login bonus; the entrance
			// argument is given true.
			var arg = new HomeSceneArgument (new PlaneUIDeciderHomeEntranceOrLoginBonus (new HomeEntranceUIArgument (true)));
			OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene (ScenePath.Home, NowLoadingFadeScreen.OpenNowLoadingScreen (true), arg);
		}

		// 対戦に必要なキャッシュを一時的に用意しておく
		private void CacheDummyInfosForBattle (FirstCaptain firstCaptain)
		{
			var dummyInfos = new List<OwnedCardInfo> ();
			dummyInfos.AddRange (TutorialDeckCardStorage.Instance.GetOwnedCardsInDeck (firstCaptain));
			CacheOwnedCardDummyInfo (dummyInfos);
		}

		// 構成のチュートリアルに必要なキャッシュを一時的に用意しておく
		private void CacheDummyInfosForComposition (FirstCaptain firstCaptain)
		{
			var dummyInfos = new List<OwnedCardInfo> ();
			dummyInfos.AddRange (TutorialDeckCardStorage.Instance.GetOwnedCardsAfterBattle (firstCaptain));
			dummyInfos.AddRange (TutorialDeckCardStorage.Instance.GetRewardCards (firstCaptain));
			CacheOwnedCardDummyInfo (dummyInfos);
			CacheUserDummyInfo (TutorialUserDefaultStorage.Instance.GetUserInfoForComposition ());
			CacheUserStatusDummyInfo (TutorialUserDefaultStorage.Instance.GetUserStatusInfoForComposition ());
		}

		// 進化天の準備に必要なキャッシュを一時的に用意しておく
		private void CacheDummyInfosForEvolution (FirstCaptain firstCaptain)
		{
			var dummyInfos = new List<OwnedCardInfo> ();
			dummyInfos.AddRange (TutorialDeckCardStorage.Instance.GetOwnedCardsAfterComposition (firstCaptain));
			CacheOwnedCardDummyInfo (dummyInfos);
			CacheUserDummyInfo (TutorialUserDefaultStorage.Instance.GetUserInfoForEvolution ());
			CacheUserStatusDummyInfo (TutorialUserDefaultStorage.Instance.GetUserStatusInfoForEvolution ());
		}

		// 進化後のキャッシュを一時的に用意しておく
		private void CacheDummyInfosForEvolutionResult (FirstCaptain firstCaptain)
		{
			var dummyInfos = new List<OwnedCardInfo> ();
			dummyInfos.AddRange (TutorialDeckCardStorage.Instance.GetOwnedCardsAfterEvolution (firstCaptain));
			CacheOwnedCardDummyInfo (dummyInfos);
			CacheUserDummyInfo (TutorialUserDefaultStorage.Instance.GetUserInfoForEvolutionResult ());
			CacheUserStatusDummyInfo (TutorialUserDefaultStorage.Instance.GetUserStatusInfoForEvolutionResult ());
		}

		/// <summary>
		/// Replaces the entire owned-card cache with the given list, which may be empty, and marks
		/// it dirty.
		/// </summary>
		private void CacheOwnedCardDummyInfo (List<OwnedCardInfo> dummyInfos)
		{
			OwnedCardsCache.Instance.Set (new OwnedCardsResponseInfo (dummyInfos));
			OwnedCardsCache.Instance.IsDirty = true;
		}

		/// <summary>
		/// The status is first set as a response object, then that response applies the same info
		/// to the status cache.
		/// </summary>
		private void CacheUserStatusDummyInfo (UserStatusInfo dummyInfo)
		{
			var statusResInfo = new UserStatusResponseInfo (dummyInfo);
			UserStatusCache.Instance.Set (statusResInfo);
			statusResInfo.UpdateUserStatusCache (dummyInfo);
			UserStatusCache.Instance.IsDirty = true;
		}

		private void CacheUserDummyInfo (UserInfo dummyInfo)
		{
			UserInfoCache.Instance.Set (new UserResponseInfo (dummyInfo));
			UserInfoCache.Instance.IsDirty = true;
		}

		// チュートリアルの進行状況をサバに送ります
		public void SendProgress (Action onSuccess = null)
		{
			var localStatus = TutorialStatusStorage.Instance.GetTutorialStatusData ();
			var progressInfo = localStatus.GetTutorialProgressInfo ();
			Future<TutorialProgressResponseInfo> future =
				NetworkMaster.Instance.TutorialManager.TutorialProgress (progressInfo);
			CoroutineRunner.Instance.SafeStartCoroutine (future.CoComplete ((result) => {
				if (result.Success) {
					Debug.Log ("send tutorial progress");
					onSuccess.SafeCall ();
				} else {
					Debug.LogWarning ("failed to send tutorial progress");
				}
			}));
		}
	}
}
