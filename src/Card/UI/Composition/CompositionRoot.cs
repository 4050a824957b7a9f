/*
 * Runs a card composition screen. Start refreshes the owned-card, deck and flaunt caches one after
 * another, builds the UI, resets the selection and waits for the first scroll-view refresh before
 * CompletePreparation. The screen has a normal state, whose main palette lists cards that have
 * composition partners, and a bench-select state, whose sub palette lists cards that can be
 * composed into the chosen solvent card. Scroll-view refreshes are deferred: UpdateMainScrollView
 * only records which view and callback to use, and Update performs the refresh on a later frame.
 * ConfirmComposition opens a confirmation popup, composes through the server, or through tutorial
 * data when not logged in, then swaps scenes to show the result and reinitializes the UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Settings;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Card.UI.Selection;
using Belretec.Card.UI.PowerupResult;
using Belretec.Constants;
using Belretec.Home;
using Belretec.Home.Tutorial;
using Belretec.Tutorial;
using Belretec.Common.UI.SceneTransition;
using Elrezo.Concurrent;

namespace Belretec.Card.UI.Composition
{
	public class CompositionRoot : SelectUIPrefabRoot<CompositionRoot, CompositionChildRoot, PaletteView, CompositionSelectManager>, IHomeSingletonMonoBehaviour
	{
		private const string TitleImagePath = "Common/TitleBar/Composition";

		/// <summary>
		/// State keys used by SetChildRoot, ChangeState and CurrentScrollView; DefaultState returns
		/// StateNormal.
		/// </summary>
		private const int StateNormal = 1;
		private const int StateBenchSelect = 2;

		[SerializeField]
		RectTransform frontTitleParentTransform, backTitleParentTransform, sortAndFilterParentTransform;

		[SerializeField]
		public RectTransform  paletteParentTransform, benchScreenPaletteParentTransform, fullScreenPaletteParentTransform, compositionBackTransform;

		[SerializeField]
		GameObject popupPrefab;

		[SerializeField]
		public Animator compositionAnimator;

		[SerializeField]
		RectTransform counterPlateParentTransform;

		[SerializeField]
		RectTransform buttonPlateParentTransform;

		[SerializeField]
		RectTransform rpCardsPlateParentTransform;

		/// <summary>
		/// Resolved through the one-scene singleton getter; several methods below go through
		/// Instance rather than this.
		/// </summary>
		public static CompositionRoot Instance {
			get {
				return OneSceneSingletonMonoBehaviourInstanceGetter<CompositionRoot>.GetInstance();
			}
		}
		public override int DefaultState { get { return StateNormal; } }
		public override UIUsingSortAndFilter UIId { get { return UIUsingSortAndFilter.Composition; } }

		TransitionFrom transitionFrom;
		/// <summary>
		/// Null until first read, when the getter loads it from LocalSetting; the setter writes
		/// through, so the checkbox choice persists.
		/// </summary>
		bool? withRPCards;
		public bool WithRPCards
		{
			get {
				if (!withRPCards.HasValue) {
					withRPCards = LocalSetting.CompositionWithRPCards;
				}
				return withRPCards.Value;
			}
			private set {
				withRPCards = value;
				LocalSetting.CompositionWithRPCards = value;
			}
		}

		/// <summary>
		/// Each palette adds its counter here on creation, and InitUI refreshes all of them
		/// together.
		/// </summary>
		List<CardScrollCounter> cardScrollCounters = new List<CardScrollCounter>();

		PaletteView subScrollView;

		/// <summary>
		/// Builds the bench-screen palette at most once and gives it the same selectionManager, so
		/// both palettes act on one selection.
		/// </summary>
		public void InstantiateSubScrollViewIfNeed()
		{
			if (subScrollView == null) {
				var parameters = ScrollViewParameters();
				subScrollView = this.InstantiateScrollView(parameters, benchScreenPaletteParentTransform);
				subScrollView.selectionManager = selectionManager;
				cardScrollCounters.Add(parameters.counter);
				subScrollView.SetEmptyScrollViewMessage(null, string.Empty);
			}
		}

		/// <summary>
		/// A scroll view of any type other than PaletteView casts to null, which only compares
		/// equal to mainScrollView while that field is itself null.
		/// </summary>
		public bool IsMainScrollView<ScrollView>(ScrollView scrollView)
		{
			return (scrollView as PaletteView) == mainScrollView;
		}

		/// <summary>
		/// The caches are refreshed before any UI is built because filtering and
		/// CreateCompositionResultWithoutNewTarget read OwnedCardsCache. InitUI's callback fires
		/// only once Update has run the queued refresh, so the loop yields frame by frame until
		/// then.
		/// </summary>
		IEnumerator Start()
		{
			yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
				BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.UpdateCacheRequest(),
				BaseCache<DecksCache, AllDecksResponseInfo>.Instance.UpdateCacheRequest(),
				BaseCache<FlauntCardsCache, FlauntOwnedCardResponseInfo>.Instance.UpdateCacheRequest()
			));

			InstantiateUI();
			var isInitFinished = false;
			InitUI(() => {
				isInitFinished = true;
			});
			CheckTransitionFrom();
			while (!isInitFinished) {
				yield return null;
			}
			CompletePreparation();
		}

		void CheckTransitionFrom()
		{
			// Stays Default when the plane holds no CardCompositionUIArgument.
			transitionFrom = TransitionFrom.Default;
			var plane = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene);
			var uiArgument = plane.GetUIArgument<CardCompositionUIArgument>();
			if (uiArgument.IsDefined) {
				transitionFrom = uiArgument.Get().transitionFrom;
			}
		}

		/// <summary>
		/// UpdateMainScrollView only queues a refresh and captures the current scroll view at call
		/// time, before ChangeState below. The selection is then emptied: no solvent, empty bench,
		/// no selection state. ChangeState runs last, so OnChangeState reaches the normal child
		/// after the selection is already reset.
		/// </summary>
		void InitUI(System.Action onInitFinished = null)
		{
			UpdateMainScrollView(onInitFinished);

			selectionManager.SetSolvent(null);
			selectionManager.ClearBench();
			selectionManager.ChangeStateNone();
			selectionManager.UpdateBench();
			selectionManager.UpdateSolvent();
			cardScrollCounters.ForEach(c => c.UpdateCounter());

			// InitUI runs again after every composition, so this handler is removed before it is
			// added and stays attached only once.
			StateChanging -= OnChangeState;
			StateChanging += OnChangeState;
			ChangeState(StateNormal);
		}

		void InstantiateUI()
		{
			InstantiatePaletteScrollView();
			CommonUIInstantiater.SubTitle(frontTitleParentTransform, "合成して武将を強化できます");
			CommonUIInstantiater.SubTitle(backTitleParentTransform, "合成する武将を選択してください");
			var counterPlate = MarblePlateInstantiater.CreatePlate(counterPlateParentTransform);
			counterPlate.SetHalfGrayColor();
			var buttonPlate = MarblePlateInstantiater.CreatePlate(buttonPlateParentTransform);
			buttonPlate.SetHalfGrayColor();
			var decoration = CornerDecorationInstantiater.CreateDecoration(buttonPlate.CornerDecorationParent);
			decoration.SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass);
			decoration.SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal);
			decoration.SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal);
			decoration.SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass);
			decoration.SetHalfGrayColor();
			var rpCardsPlate = MarblePlateInstantiater.CreatePlate(rpCardsPlateParentTransform);
			rpCardsPlate.SetHalfGrayColor();
		}

		CardScrollViewParameters ScrollViewParameters()
		{
			var parameters = new CardScrollViewParameters();
			parameters.sortAndFilterButtonParent = sortAndFilterParentTransform;
			return parameters;
		}

		void InstantiatePaletteScrollView()
		{
			var parameters = ScrollViewParameters();
			// The bench holds 10 slots, and this value is also passed to CompositionPopupUI in
			// ConfirmComposition.
			selectionManager.BenchCount = 10;
			InstantiateMainScrollView(parameters, paletteParentTransform);
			cardScrollCounters.Add(parameters.counter);
		}

		/// <summary>
		/// Maps each state key to a child component added on this GameObject; OnChangeState and
		/// ClickBackButton dispatch through this dictionary.
		/// </summary>
		protected override void SetChildRoot()
		{
			childDictionary.Add(StateNormal, gameObject.AddComponent<CompositionNormalState>());
			childDictionary.Add(StateBenchSelect, gameObject.AddComponent<CompositionBenchSelectState>());
		}

		public static readonly Color DisabledButtonColor = Color.gray;
		public static readonly Color EnabledButtonColor = Color.white;

		public static readonly string AnimatorKeyBenchSelect = "IsMaterialSelectorOpen";

		/// <summary>
		/// Every state other than StateNormal uses the sub palette, which is null until
		/// InstantiateSubScrollViewIfNeed has run.
		/// </summary>
		PaletteView CurrentScrollView
		{
			get {
				return (CurrentState == StateNormal) ? mainScrollView : subScrollView;
			}
		}

		/// <summary>
		/// Pending refresh request, consumed and cleared by Update.
		/// </summary>
		private PaletteView scrollViewToUpdate;
		private System.Action onUpdateFinished;

		/// <summary>
		/// A null callback does not overwrite one already pending. For example, if Start's InitUI
		/// has queued its callback and ClickRPCardsCheckBox runs before the next Update, that
		/// callback is still kept.
		/// </summary>
		public override void UpdateMainScrollView(System.Action onUpdateFinished = null)
		{
			this.scrollViewToUpdate = CurrentScrollView;
			if (onUpdateFinished != null) {
				this.onUpdateFinished = onUpdateFinished;
			}
		}

		int previousAnimationStateHash;
		/// <summary>
		/// Runs at most one queued refresh per frame, filtering with the rule of the queued view,
		/// then clears the request.
		/// </summary>
		void Update()
		{
			if (scrollViewToUpdate != null) {
				UpdateScrollView(scrollViewToUpdate, (lst) => {
					return FilterateAndSortForScrollView(scrollViewToUpdate, lst);
				}, this.onUpdateFinished);
				scrollViewToUpdate = null;
				this.onUpdateFinished = null;
			}

			// Tracks layer 0 of the composition animator and notifies the current child only when
			// its full-path state hash changes.
			var animatorState = Instance.compositionAnimator.GetCurrentAnimatorStateInfo(0);
			if (animatorState.fullPathHash != previousAnimationStateHash) {
				previousAnimationStateHash = animatorState.fullPathHash;
				CurrentChild.OnAnimationStateChanged(animatorState);
			}
		}

		/// <summary>
		/// Logs an error because callers are expected to name a view. It falls back to choosing the
		/// view from the current state.
		/// </summary>
		protected override IEnumerable<OwnedCardInfo> FilterateAndSort(IEnumerable<OwnedCardInfo> ownedCards)
		{
			Debug.LogError("Should use FilterateAndSortForScrollView instead.");
			var scrollView = (CurrentState == StateNormal) ? mainScrollView : subScrollView;
			return FilterateAndSortForScrollView(scrollView, ownedCards);
		}
		/// <summary>
		/// The main palette keeps only cards that have composition partners, then applies the base
		/// filter and sort. The sub palette applies the base filter first, then keeps cards that
		/// CanComposit with the solvent. With no solvent the sub palette gets an empty list.
		/// </summary>
		IEnumerable<OwnedCardInfo> FilterateAndSortForScrollView(PaletteView scrollView, IEnumerable<OwnedCardInfo> ownedCards) {
			IEnumerable<OwnedCardInfo> filteredOwnedCards = ownedCards;
			if (scrollView == mainScrollView) {
				filteredOwnedCards = FilteratePluralCards(ownedCards.ToList());
			}
			filteredOwnedCards = base.FilterateAndSort(filteredOwnedCards);

			if (scrollView == subScrollView) {
				var solventOwnedCard = Instance.selectionManager.SolventOwnedCardInfo;
				if (solventOwnedCard.IsEmpty) {
					Debug.LogWarning("Unexpected");
					filteredOwnedCards = new List<OwnedCardInfo>();
				} else {
					filteredOwnedCards = filteredOwnedCards.Where(
						(ownedCard) => {
							return OwnedCardInfo.CanComposit(ownedCard, solventOwnedCard.Get());
						}
					);
				}
			}
			return filteredOwnedCards;
		}

		/// <summary>
		/// Drops cards whose CardData is missing or whose Enabled flag is false, then chooses the
		/// grouping rule from the persisted checkbox.
		/// </summary>
		List<OwnedCardInfo> FilteratePluralCards(List<OwnedCardInfo> ownedCardList)
		{
			var filterateIllegal = ownedCardList.Where(
				(OwnedCardInfo ownedCardInfo) => {
					return ownedCardInfo.CardData.Map(card => card.Enabled).GetOrElse(false) == true;
				}
			);
			if (WithRPCards) {
				return FilteratePluralCardsWithRPCards(filterateIllegal);
			} else {
				return FilteratePluralCardsWithoutRPCards(filterateIllegal);
			}
		}

		/// <summary>
		/// Groups by weaponId, with cards lacking data falling under key -1, and keeps only groups
		/// whose key passes IsValidId and that contain at least one feed-type card. From those
		/// groups it lists only the normal-type cards. For example, weapon 7 with feed card F and
		/// normal cards N1 and N2 yields N1 and N2. The same-hero pairs are added too, and Distinct
		/// removes cards found by both rules.
		/// </summary>
		List<OwnedCardInfo> FilteratePluralCardsWithRPCards(IEnumerable<OwnedCardInfo> ownedCards)
		{
			var commonPluralOwnedCards = ownedCards.GroupBy((ownedCardInfo) => ownedCardInfo.CardData.Map(card => card.weaponId).GetOrElse(-1L))
				.Where(ownedCardGroup => BaseStorageData.IsValidId(ownedCardGroup.Key))
				.Where(ownedCardGroup => ownedCardGroup.Any(ownedCardInfo => ownedCardInfo.CardData.Map(card => card.IsFeedCardType).GetOrElse(false)))
				.SelectMany(ownedCardGroup => ownedCardGroup)
				.Where(ownedCardInfo => ownedCardInfo.CardData.Map(card => card.IsNormalCardType).GetOrElse(false));
			
			var fixedPluralOwnedCards = FilteratePluralCardsWithoutRPCards(ownedCards);

			return fixedPluralOwnedCards.Concat(commonPluralOwnedCards).Distinct().ToList();
		}

		/// <summary>
		/// Groups by hero parameter through OwnedCardHeroParameterComparer and keeps groups with
		/// valid HeroId and CardVersionId and at least two cards. For example, three copies of one
		/// hero and version are all listed, while a single copy is dropped.
		/// </summary>
		List<OwnedCardInfo> FilteratePluralCardsWithoutRPCards(IEnumerable<OwnedCardInfo> ownedCards)
		{
			return ownedCards.GroupBy((ownedCardInfo) => new OwnedCardHeroParameter(ownedCardInfo), new OwnedCardHeroParameterComparer())
			                  .Where(ownedCardGroup => BaseStorageData.IsValidId(ownedCardGroup.Key.HeroId) && BaseStorageData.IsValidId(ownedCardGroup.Key.CardVersionId) && ownedCardGroup.Count() >= 2)
			                  .SelectMany(ownedCardGroup => ownedCardGroup).ToList();
		}

		/// <summary>
		/// Only the new state's child is notified; oldState is not used.
		/// </summary>
		void OnChangeState(int oldState, int newState)
		{
			childDictionary[newState].OnStateChange();
		}

		/// <summary>
		/// Flips and persists the setting, then queues a refresh of the current view, which is the
		/// sub palette when in bench select.
		/// </summary>
		public void ClickRPCardsCheckBox()
		{
			WithRPCards = !WithRPCards;
			UpdateMainScrollView();
		}

		/// <summary>
		/// Stops scroll inertia before the popup opens. The composition runs only inside the
		/// popup's callback, choosing the tutorial path, which makes no server call, when not
		/// logged in.
		/// </summary>
		public void ConfirmComposition()
		{
			mainScrollView.ScrollRect.StopMovement();

			var compositionResult = CreateCompositionResultWithoutNewTarget();

			CompositionPopupUI.Open(compositionResult.oldTargetInfo, compositionResult.consumeInfos, selectionManager.BenchCount, popupPrefab, this.gameObject.scene, () => {
				if (!NetworkMaster.Instance.IsLogin) {
					CompositeInTutorial(compositionResult);
				} else {
					CompositeNormally(compositionResult);
				}
			});
		}

		/// <summary>
		/// Returns without action when no solvent is selected. On success the owned-card cache
		/// applies the response and removes the consumed ids before the new card is recorded. An
		/// error with a code opens an error dialog that reinitializes the UI when closed; any other
		/// error reinitializes directly.
		/// </summary>
		void CompositeNormally(CompositionResult compositionResult)
		{
			if (!selectionManager.SolventOwnedCardId.HasValue) {
				return;
			}

			var consumeOwnedCardIds = compositionResult.consumeInfos.Select(info => info.id).ToList();
			Future<CompositeResponseInfo> response = NetworkMaster.Instance.UserCardManager.Composite(compositionResult.oldTargetInfo.id, consumeOwnedCardIds);
			StartCoroutine(
				response.CoComplete((result) => {
					if (result.Success) {
						BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.Composite(result.Result, consumeOwnedCardIds);
						compositionResult.newTargetInfo = result.Result.newOwnedCardInfo;
						SucceedInComposition(compositionResult);
					} else {
						result.ErrorHandling(
							errorCode => {
								CommonDialog.OpenErrorDialogL(errorCode, this.gameObject.scene, CompleteComposition);
							},
							() => {
								CompleteComposition();
							}
						);
					}
				})
			);
		}

		/// <summary>
		/// The composed card comes from the tutorial controller instead of the server.
		/// </summary>
		void CompositeInTutorial(CompositionResult compositionResult)
		{
			compositionResult.newTargetInfo = TutorialProgressController.Instance.GetCompositionNewTargetOwnedCardInfo();
			SucceedInComposition(compositionResult);

		}

		/// <summary>
		/// Looks up the solvent and every defined bench card in the owned-card cache; any missing
		/// card logs an error and returns null. newTargetInfo is left null and filled in after
		/// composition.
		/// </summary>
		CompositionResult CreateCompositionResultWithoutNewTarget()
		{
			var oldTargetInfoOpt = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetById(selectionManager.SolventOwnedCardId.Value);
			if (oldTargetInfoOpt.IsEmpty) {
				Debug.LogError(CardErrorMessage.CompositeOnBadCondition());
				return null;
			}

			var consumeInfos = new List<OwnedCardInfo>();
			foreach (var consumeCardId in selectionManager.GetDefinedBenchCardIdList()) {
				var consumeInfoOpt = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance.SafeGetById(consumeCardId);
				if (consumeInfoOpt.IsEmpty) {
					Debug.LogError(CardErrorMessage.CompositeOnBadCondition());
					return null;
				}
				consumeInfos.Add(consumeInfoOpt.Get());
			}
			return new CompositionResult(oldTargetInfoOpt.Get(), null, consumeInfos);
		}

		/// <summary>
		/// IsSkipCompositionEffect returns false, so the scene-swap branch runs. The swap argument
		/// carries transitionFrom and all three card sets, and the swap callback restarts either
		/// the tutorial or the normal flow.
		/// </summary>
		void SucceedInComposition(CompositionResult compositionResult)
		{
			if (IsSkipCompositionEffect()) {
				OpenResultPopup(compositionResult);
			} else {
				var uiArgument = new CardCompositionUIArgument(transitionFrom, compositionResult.newTargetInfo, compositionResult.oldTargetInfo, compositionResult.consumeInfos);
				SceneTransitionManager.Instance.TwinSwapScene(NowLoadingFadeScreen.OpenNowLoadingScreen(false), uiArgument, () => {
					if (!NetworkMaster.Instance.IsLogin) {
						RestartInTutorial(compositionResult);
					} else {
						RestartNormally(compositionResult);
					}
				}, null);
			}
		}

		/// <summary>
		/// Reinitializes the sub palette with a filter that always yields an empty list.
		/// </summary>
		void ClearSubScrollView()
		{
			this.InitScrollView(subScrollView, (lst) => new List<OwnedCardInfo>(), null);
		}

		/// <summary>
		/// Plays the home BGM, shows the result and closes the loading screen opened in
		/// SucceedInComposition.
		/// </summary>
		void RestartNormally(CompositionResult compositionResult)
		{
			BGMConst.Home.Play();
			OpenResultPopup(compositionResult);
			SceneTransitionManager.Instance.CompleteAndCloseLoading(null);
		}

		/// <summary>
		/// Caches the tutorial's dummy data and starts the evolution tutorial before the normal
		/// restart.
		/// </summary>
		void RestartInTutorial(CompositionResult compositionResult)
		{
			TutorialProgressController.Instance.CacheDummyInfosForEvolution();
			HomeTutorialUI.Instance.InitAndPlayEvolution();
			RestartNormally(compositionResult);
		}

		bool IsSkipCompositionEffect()
		{
			return false;
		}

		/// <summary>
		/// Empties the sub palette and the bench, then lets InitUI reset the selection and queue a
		/// refresh before the result UI opens.
		/// </summary>
		void OpenResultPopup(CompositionResult compositionResult)
		{
			ClearSubScrollView();
			selectionManager.ClearBenchWithoutUpdate();
			CompleteComposition();

			PowerupResultUI.OpenPowerupResult(PowerupResultType.Composition, compositionResult.oldTargetInfo, compositionResult.newTargetInfo, this.gameObject.scene, compositionResult.consumeInfos);
		}

		void CompleteComposition()
		{
			InitUI();
		}

		/// <summary>
		/// Outside the normal state the current child handles Back. In the normal state the target
		/// depends on where the screen was entered from, and any unlisted transitionFrom value does
		/// nothing.
		/// </summary>
		public override void ClickBackButton()
		{
			if (Instance.CurrentState != StateNormal) {
				Instance.CurrentChild.ClickBackButton();
				return;
			}

			switch (this.transitionFrom) {
				case TransitionFrom.Default:
				case TransitionFrom.CardEntrance:
					Instance.CurrentChild.ClickBackButton();
					break;
				case TransitionFrom.DeckSelectForVersus:
					PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.DeckSelectForVersus, this.gameObject.scene, null);
					break;
				case TransitionFrom.DeckSelectForVersusByCode:
					PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.DeckSelectForVersusByCode, this.gameObject.scene, null);
					break;
				case TransitionFrom.DeckSelectForQuest:
					SceneTransitionManager.Instance.PopSceneWithSavedData(NowLoadingFadeScreen.OpenNowLoadingScreen(true), null);
					break;
			}
		}

		/// <summary>
		/// Holds the target card before and after composition and the consumed cards; the private
		/// parameterless constructor forces callers to pass all three values.
		/// </summary>
		private class CompositionResult
		{
			public OwnedCardInfo oldTargetInfo;
			public OwnedCardInfo newTargetInfo;
			public List<OwnedCardInfo> consumeInfos;

			private CompositionResult()
			{
			}

			public CompositionResult(OwnedCardInfo oldTargetInfo, OwnedCardInfo newTargetInfo, List<OwnedCardInfo> consumeInfos)
			{
				this.oldTargetInfo = oldTargetInfo;
				this.newTargetInfo = newTargetInfo;
				this.consumeInfos = consumeInfos;
			}
		}
	}
}
