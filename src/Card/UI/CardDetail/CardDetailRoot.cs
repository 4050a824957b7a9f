/*
 * Drives the card detail screen. There are three entry points: a card id, an owned card id, or an
 * owned card record. Each one picks the card, fills the five rarity tabs, sets the current rarity,
 * and hands the card to the builder, the unit model and the lock tab. Repeat calls for the card
 * already shown return early, tracked by selectingCardId and selectingOwnedCardId. Rarity and
 * detail mode are properties that raise change events only when the value differs. Init must run
 * before any entry point, because the tab methods index the responder dictionary it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrezo;
using Belretec.Network;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Card.UI.CardDetail
{
	public class CardDetailRoot : UIPrefabRoot<CardDetailRoot, CardDetailChildRoot>
	{
		// Rarity Change Event Handler
		public delegate void RarityChangedEventHandler(
			int currentRarity,
			int newRarity
		);

		public delegate void DetailModeChangedEventHandler(
			DetailMode currentMode,
			DetailMode newMode
		);

		public event RarityChangedEventHandler onRarityChanged;
		public event DetailModeChangedEventHandler onDetailModeChanged;

		private CardDetailBuilder uiBuilder = null;
		/// <summary>
		/// Looks up CardDetailBuilder on this GameObject on first use and caches it. If none is
		/// found it logs an error and returns null, and since null is not cached, the lookup
		/// repeats on the next access.
		/// </summary>
		private CardDetailBuilder UIBuilder
		{
			get
			{
				if(uiBuilder != null){
					return uiBuilder;
				}

				uiBuilder = GetComponent<CardDetailBuilder>();
				if(uiBuilder == null){
					Debug.LogError("Cannot find " + typeof(CardDetailBuilder).Name);
				}

				return uiBuilder;
			}
		}

		[SerializeField] private RarityTabResponder legendTabResponder = null;
		[SerializeField] private RarityTabResponder epicTabResponder = null;
		[SerializeField] private RarityTabResponder superRareTabResponder = null;
		[SerializeField] private RarityTabResponder rareTabResponder = null;
		[SerializeField] private RarityTabResponder heroTabResponder = null;
		private Dictionary<long, RarityTabResponder> rarityTabResponderDictionary = null;

		[SerializeField] private CardDetailUnitModel unitModel = null;

		[SerializeField] private PhotographTransition photographTransition = null;

		[SerializeField] private Transform coverTransform = null;

		[SerializeField] private GameObject parameterRoot = null;
		[SerializeField] private GameObject historyRoot = null;

		[SerializeField] private CardDetailLockTab lockTab = null;
		/// <summary>
		/// Reused request buffers for SetLock: each call clears both lists and puts the one owned
		/// card id in exactly one of them.
		/// </summary>
		private List<long> LockingOwnedCardIdList = null;
		private List<long> UnlockingOwnedCardIdList = null;

		/// <summary>
		/// -1 means nothing shown yet, so the first SetCardId or SetOwned call always runs; the
		/// same card id again is ignored, and for SetOwnedCardId the same owned card id.
		/// </summary>
		private long selectingCardId = -1;
		private long selectingOwnedCardId = -1;

		private bool isInitialized = false;

		protected virtual void Start()
		{
			Init();
		}

		private int rarityState = -1;
		public int CurrentRarity {
			get {
				return rarityState;
			}
			// Setting the same value does nothing; otherwise the field is updated first, so
			// handlers reading CurrentRarity already see the new value.
			set {
				if(rarityState == value) {
					return;
				}

				var currentRarity = rarityState;
				rarityState = value;
				if(onRarityChanged != null){
					onRarityChanged(
						currentRarity,
						rarityState
					);
				}
			}
		}

		private DetailMode detailMode = DetailMode.Unselected;
		public DetailMode CurrentMode {
			get {
				return detailMode;
			}
			// Besides the event, a change swaps the panels: Detail shows parameterRoot and hides
			// historyRoot, every other mode does the reverse, and the unit model gets the new mode
			// for its history voice.
			set {
				if(detailMode == value) {
					return;
				}

				var currentMode = detailMode;
				detailMode = value;
				if(onDetailModeChanged != null){
					onDetailModeChanged(
						currentMode,
						detailMode
					);
				}

				var active = DetailMode.Detail == detailMode;
				parameterRoot.SetActive(active);
				historyRoot.SetActive(!active);
				unitModel.StartHistoryVoice(detailMode);
			}
		}


		/// <summary>
		/// Guarded by isInitialized, so the call from Start and any earlier outside call run the
		/// body once. Setting CurrentMode to Detail moves it off Unselected, so the setter fires
		/// and the panels get their first active state.
		/// </summary>
		public void Init()
		{
			if(isInitialized == true) {
				return;
			}
			isInitialized = true;

			LockingOwnedCardIdList = new List<long>();
			UnlockingOwnedCardIdList = new List<long>();

			// レアリティ表示初期化
			rarityTabResponderDictionary = new Dictionary<long, RarityTabResponder>();
			// Keys are the RarityState ids, matching the loops in the rarity tab methods, which
			// throw on a missing key.
			rarityTabResponderDictionary.Add(RarityState.Hero, heroTabResponder);
			rarityTabResponderDictionary.Add(RarityState.Rare, rareTabResponder);
			rarityTabResponderDictionary.Add(RarityState.SuperRare, superRareTabResponder);
			rarityTabResponderDictionary.Add(RarityState.Epic, epicTabResponder);
			rarityTabResponderDictionary.Add(RarityState.Legend, legendTabResponder);

			CurrentMode = DetailMode.Detail;
		}

		private void Deinit()
		{
			// 切り替わりのタイミング画像が表示されないように、
			// 非アクティブ化する前にソートリセット
			unitModel.ResetAnimation();
		}

		public override int DefaultState {
			get {
				return CardDetailState.Parameter;
			}
		}

		/// <summary>
		/// Both states sit on one new child object under this transform, keyed by CardDetailState.
		/// </summary>
		protected override void SetChildRoot()
		{
			var childObj = new GameObject();
			childObj.transform.SetParent(transform);

			childDictionary.Add(
				CardDetailState.Parameter,
				childObj.AddComponent<CardDetailParameterState>()
			);
			childDictionary.Add(
				CardDetailState.Photograph,
				childObj.AddComponent<CardDetailPhotographState>()
			);
		}

		/// <summary>
		/// Starts the photograph transition, shows the cover and switches the child state to
		/// Photograph; CloseCardPhotograph undoes the same three steps in the same order.
		/// </summary>
		public void OpenCardPhotograph()
		{
			photographTransition.TransitionToPhotograph();

			coverTransform.gameObject.SetActive(true);
			ChangeState(CardDetailState.Photograph);
		}

		public void CloseCardPhotograph()
		{
			photographTransition.TransitionFromPhotograph();

			coverTransform.gameObject.SetActive(false);
			ChangeState(CardDetailState.Parameter);
		}

		/// <summary>
		/// The id is recorded before the data check, so a missing card logs once per id. The flow
		/// then continues with an empty option, which puts -1 card ids in every tab and leaves
		/// CurrentRarity unchanged. forReward marks only the card's own rarity; otherwise the tabs
		/// follow the enabled list and the encyclopedia. The lock tab always receives None here.
		/// </summary>
		public void SetCardId(long cardId, bool forReward = false)
		{
			if(selectingCardId == cardId) {
				return;
			}
			selectingCardId = cardId;

			var cardOption = CardStorage.Instance.GetDataById(cardId);
			if(cardOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindCardData(cardId));
			}

			if(forReward){
				SetRarityTabForReward(cardOption);
			} else {
				SetRarityTabInEncyclopedia(cardOption);
			}
			SetRarityState(cardOption);

			UIBuilder.SetCardId(cardId);
			unitModel.Init(cardId, CurrentMode);

			lockTab.Init(Option<OwnedCardInfo>.None());
		}

		/// <summary>
		/// Resolves the owned record from OwnedCardsCache and its card data from that record, and
		/// logs which of the two lookups came back empty. With canLock false, the lock tab receives
		/// None instead of the record.
		/// </summary>
		public void SetOwnedCardId(long ownedCardId, bool canLock)
		{
			var ownedCardInfoOption = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
			var cardOption = !ownedCardInfoOption.IsDefined
				? Option<CardData>.None()
				: ownedCardInfoOption.Get().CardData;

			if(ownedCardInfoOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
			} else if(cardOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindCardData(ownedCardInfoOption.Get().cardId));
			}
			var cardId = cardOption.Get().id;

			// Compares both card ids and owned ids, so another owned copy of the same card still
			// refreshes the screen and the lock tab.
			if(selectingCardId == cardId && selectingOwnedCardId == ownedCardId) {
				return;
			}
			selectingCardId = cardId;
			selectingOwnedCardId = ownedCardId;

			SetRarityTabByOwnedCard(ownedCardInfoOption);
			SetRarityState(cardOption);

			UIBuilder.SetOwnedCardId(ownedCardId);
			unitModel.Init(cardId, CurrentMode);

			lockTab.Init(
				canLock
					? ownedCardInfoOption
					: Option<OwnedCardInfo>.None()
			);
		}

		/// <summary>
		/// Takes the owned record directly instead of looking it up. Only the card id is compared
		/// and stored, so selectingOwnedCardId keeps whatever value it had.
		/// </summary>
		public void SetOwnedCardInfo(OwnedCardInfo ownedCardInfo, bool canLock)
		{
			var cardOption = ownedCardInfo.CardData;

			if(cardOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindCardData(ownedCardInfo.cardId));
			}
			var cardId = ownedCardInfo.cardId;

			if(selectingCardId == cardId) {
				return;
			}
			selectingCardId = cardId;

			SetRarityTabByOwnedCard(Option<OwnedCardInfo>.Some(ownedCardInfo));
			SetRarityState(cardOption);

			UIBuilder.SetOwnedCardInfo(ownedCardInfo);
			unitModel.Init(cardId, CurrentMode);

			lockTab.Init(
				canLock
					? Option<OwnedCardInfo>.Some(ownedCardInfo)
					: Option<OwnedCardInfo>.None()
			);
		}

		/// <summary>
		/// Writes CurrentRarity only when rarity data resolves, so an empty card or a missing
		/// rarity keeps the previous value. Only the missing rarity of an existing card is logged.
		/// </summary>
		private void SetRarityState(Option<CardData> cardOption)
		{
			var rarityOption = !cardOption.IsDefined
				? Option<RarityData>.None()
				: cardOption.Get().RarityData;

			if(cardOption.IsDefined && rarityOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindRarityData(cardOption.Get().rarityId));
			}

			if(rarityOption.IsDefined){
				CurrentRarity = (int)rarityOption.Get().id;
			}
		}

		/// <summary>
		/// A tab counts as available only when the card's variant at that rarity is in the enabled
		/// card id list and is also present in EncyclopediaCache. For example, a variant id that is
		/// enabled but not in the encyclopedia yields false. Each responder gets the variant id,
		/// and the builder gets true as its third argument.
		/// </summary>
		private void SetRarityTabInEncyclopedia(Option<CardData> cardOption)
		{
			var rarityOwnedDict = new Dictionary<long, bool>();
			var otherRarityCardIdDict = GetAnotherRarityCardIdDictionary(cardOption);

			foreach (int rarity in Enum.GetValues(typeof(Rarity))) {
				var cardId = otherRarityCardIdDict[rarity];

				var existsAndOwned = BaseStorage<CardStorage, CardData>.Instance.GetAllEnabledIdList().Any(id => id == cardId);
				existsAndOwned = !existsAndOwned
					? existsAndOwned
					: EncyclopediaCache.Instance.Exists(cardId);

				rarityOwnedDict.Add(rarity, existsAndOwned);

				rarityTabResponderDictionary[rarity].Init(cardId, existsAndOwned);
			}

			UIBuilder.SetRarityTab(
				rarityOwnedDict,
				otherRarityCardIdDict,
				true
			);
		}

		/// <summary>
		/// Marks only the card's own rarity. thisRarity is -1 when the card is missing, which
		/// matches no enum value, so every tab is false. Responders get -1 instead of a variant id,
		/// and the builder gets false.
		/// </summary>
		private void SetRarityTabForReward(Option<CardData> cardOption)
		{
			var thisRarity = !cardOption.IsDefined
				? -1
				: cardOption.Get().rarityId;

			var rarityOwnedDict = new Dictionary<long, bool>();
			var otherRarityCardIdDict = GetAnotherRarityCardIdDictionary(cardOption);
			foreach (int rarity in Enum.GetValues(typeof(Rarity))) {
				rarityOwnedDict.Add(rarity, rarity == thisRarity);

				rarityTabResponderDictionary[rarity].Init(-1, rarity == thisRarity);
			}

			UIBuilder.SetRarityTab(
				rarityOwnedDict,
				otherRarityCardIdDict,
				false
			);
		}

		/// <summary>
		/// Same marking as the reward path, but the card comes from the owned record, and a record
		/// without card data is logged here.
		/// </summary>
		private void SetRarityTabByOwnedCard(Option<OwnedCardInfo> ownedCardOption)
		{
			var cardOption = !ownedCardOption.IsDefined
				? Option<CardData>.None()
				: ownedCardOption.Get().CardData;

			var thisRarity = !cardOption.IsDefined
				? -1
				: cardOption.Get().rarityId;

			if(ownedCardOption.IsDefined && cardOption.IsEmpty) {
				Debug.LogError(CardErrorMessage.CannotFindCardData(ownedCardOption.Get().cardId));
			}

			var rarityOwnedDict = new Dictionary<long, bool>();
			var otherRarityCardIdDict = GetAnotherRarityCardIdDictionary(cardOption);
			foreach (int rarity in Enum.GetValues(typeof(Rarity))) {
				rarityOwnedDict.Add(rarity, rarity == thisRarity);

				rarityTabResponderDictionary[rarity].Init(-1, rarity == thisRarity);
			}

			UIBuilder.SetRarityTab(
				rarityOwnedDict,
				otherRarityCardIdDict,
				false
			);
		}

		/// <summary>
		/// Returns one entry per Rarity value, so the loops that index it never miss a key. Every
		/// rarity gets -1 when there is no card; otherwise each gets the id CardStorage reports for
		/// this card at that rarity.
		/// </summary>
		private Dictionary<long, long> GetAnotherRarityCardIdDictionary(Option<CardData> cardOption)
		{
			var dictionary = new Dictionary<long, long>();
			if(cardOption.IsEmpty) {
				foreach (int rarity in Enum.GetValues(typeof(Rarity))) {
					dictionary.Add(rarity, -1);
				}
			} else {
				var card = cardOption.Get();
				foreach (int rarity in Enum.GetValues(typeof(Rarity))) {
					var cardId = BaseStorage<CardStorage, CardData>.Instance.GetAnotherRarityCardId(
						card,
						rarity
					);
					dictionary.Add(rarity, cardId);
				}
			}

			return dictionary;
		}

		public void StartRandomAnimation()
		{
			unitModel.StartRandomAnimation();
		}

		// Animation Event
		public void Close()
		{
			// Resets the model animation before the canvas closes; CardDetailUI is looked up on
			// this same GameObject.
			Deinit();

			var uiCanvasBehaviour = this.gameObject.GetComponent<CardDetailUI>();
			CanvasStack.GetInstance(this.gameObject.scene).CloseCanvas(uiCanvasBehaviour);
		}

		/// <summary>
		/// Sends one lock or unlock request for a single owned card. Once the future completes,
		/// result.Success is passed to callback, through a coroutine on CoroutineRunner.
		/// </summary>
		public void SetLock(long ownedCardId, bool doLock, Action<bool> callback)
		{
			LockingOwnedCardIdList.Clear();
			UnlockingOwnedCardIdList.Clear();
			if(doLock){
				LockingOwnedCardIdList.Add(ownedCardId);
			} else {
				UnlockingOwnedCardIdList.Add(ownedCardId);
			}

			var future = NetworkMaster.Instance.UserCardManager.Lock(
				LockingOwnedCardIdList, UnlockingOwnedCardIdList
			);
			CoroutineRunner.Instance.SafeStartCoroutine(
				future.CoComplete(
					result => {
						DelegateExtensions.SafeCall(callback, result.Success);
					}
				),
				null
			);
		}
	}
}
