/*
 * Wraps a UserCardCall built from the shared client so that each card, deck and flaunt request is
 * sent with Call and handed back as a Future. Methods that change server state and have a cache
 * counterpart attach a success handler: OnSuccess in the plain methods, CoComplete in the
 * Enumerator variants. That handler copies the change into DecksCache, OwnedCardsCache or
 * FlauntCardsCache, so those caches are written only after a successful response. Input id lists
 * are copied before the handlers are attached. The make* methods hand out request info objects
 * from the same call object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.Cache;

using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class UserCardManager
	{
		private BelretecClient client;
		/// <summary>
		/// Created once in the constructor from client; every request method in this class goes
		/// through this single instance.
		/// </summary>
		private UserCardCall userCardCall;

		public UserCardManager(BelretecClient client)
		{
			this.client = client;
			this.userCardCall = new UserCardCall(this.client);
		}

		/// <summary>
		/// 図鑑に登録されているカードを取得します
		/// </summary>
		public Future<EncyclopediaResponseInfo> Encyclopedia()
		{
			return this.userCardCall.Encyclopedia().Call();
		}

		/// <summary>
		/// Like the other make* methods, this only forwards to the call object and never invokes
		/// Call, so it returns request info rather than a Future.
		/// </summary>
		public Belretec.Network.API.Models.Requests.EncyclopediaRequestInfo makeEncyclopediaRequestInfo() {
			return this.userCardCall.makeEncyclopediaRequestInfo();
		}

		/// <summary>
		/// 所持しているカードを取得します
		/// </summary>
		public Future<OwnedCardsResponseInfo> OwnedCards()
		{
			return this.userCardCall.OwnedCards().Call();
		}

		public Belretec.Network.API.Models.Requests.OwnedCardsRequestInfo makeOwnedCardsRequestInfo() {
			return this.userCardCall.makeOwnedCardsRequestInfo();
		}

		/// <summary>
		/// AllDeckを使い五つのデッキを取得します
		/// </summary>
		public Future<AllDecksResponseInfo> AllDecks()
		{
			return this.userCardCall.AllDecks().Call();
		}

		public Belretec.Network.API.Models.Requests.AllDecksRequestInfo makeAllDecksRequestInfo() {
			return this.userCardCall.makeAllDecksRequestInfo();
		}

		/// <summary>
		/// デッキの名称を変更します
		/// </summary>
		public Future<DeckRenameResponseInfo> DeckRename(int selfDeckId, string newName)
		{
			return this.userCardCall.DeckRename(selfDeckId, newName).Call();
		}

		/// <summary>
		/// デッキ情報を更新する
		/// </summary>
		/// <param name="selfDeckId">デッキID</param>
		/// <param name="defaultFormationId">デフォルトフォーメーションのID</param>
		/// <param name="cards">カード情報</param>
		public Future<SetDeckParamsResponseInfo> SetDeckParams(int selfDeckId, long defaultFormationId, List<DeckCardInfo> cards)
		{
			// The request is issued before the id snapshot and success handler below are set up;
			// the handler writes to DecksCache only when the response succeeds.
			Future<SetDeckParamsResponseInfo> result = this.userCardCall.SetDeckParams(selfDeckId, defaultFormationId, cards).Call();

			// Only the ownedCardId of each card is kept, e.g. cards with ownedCardId 11 and 42
			// store [11, 42] for selfDeckId; building a new list keeps later changes to cards away
			// from what reaches the cache.
			List<long> copiedOwnedCardIds = new List<long>(cards.Select(card => card.ownedCardId));

			result.OnSuccess(delegate (SetDeckParamsResponseInfo info) {
				// CacheにOwnerdCardIDを保存する
				DecksCache.Instance.SetOwnedCardIdList(copiedOwnedCardIds, selfDeckId);
			});

			return result;
		}

		/// <summary>
		/// 対象デッキの詳細データを取得します
		/// </summary>
		/// <param name="selfDeckId">Self deck identifier.</param>
		public Future<DeckResponseInfo> Deck(int selfDeckId)
		{
			return this.userCardCall.Deck(selfDeckId).Call();
		}

		public Belretec.Network.API.Models.Requests.DeckRequestInfo makeDeckRequestInfo(int selfDeckId) {
			return this.userCardCall.makeDeckRequestInfo(selfDeckId);
		}

		/// <summary>
		/// カードをロックする
		/// </summary>
		/// <param name="lockOwnedCardIds">Lock owned card identifiers.</param>
		/// <param name="unlockOwnedCardIds">Unlock owned card identifiers.</param>
		public Future<LockResponseInfo> Lock(List<long> lockOwnedCardIds, List<long> unlockOwnedCardIds)
		{
			// Unlike the other card requests here, this one passes true to Call.
			Future<LockResponseInfo> result = this.userCardCall.Lock(lockOwnedCardIds, unlockOwnedCardIds).Call(true);

			// Both lists are copied so the caller can reuse or clear them after this returns
			// without changing which ids ChangeLocks receives.
			List<long> copiedLockOwnedCardIds = new List<long>(lockOwnedCardIds);
			List<long> copiedUnlockOwnedCardIds = new List<long>(unlockOwnedCardIds);

			result.OnSuccess(delegate (LockResponseInfo info)
			{
				// Cacheにロック情報を反映
				OwnedCardsCache.Instance.ChangeLocks(copiedLockOwnedCardIds, copiedUnlockOwnedCardIds);
			});

			return result;
		}

		/// <summary>
		/// カードを売却する
		/// </summary>
		/// <param name="sellOwnedCards">Sell owned cards.</param>
		public Future<SellResponseInfo> Sell(List<long> sellOwnedCards)
		{
			// Only sends the request and changes no cache, so callers that need OwnedCardsCache to
			// drop the sold cards should use SellEnumerator instead.
			UnityEngine.Debug.LogError("this function will not update cache! use SellEnumerator");
			Future<SellResponseInfo> result = this.userCardCall.Sell(sellOwnedCards).Call();
			return result;
		}

		/// <summary>
		/// カードを合成する
		/// </summary>
		/// <param name="baseOwnedCardId">Base owned card identifier.</param>
		/// <param name="consumeOwnedCardIds">Consume owned card identifiers.</param>
		public Future<CompositeResponseInfo> Composite(long baseOwnedCardId, List<long> consumeOwnedCardIds)
		{
			Future<CompositeResponseInfo> result = this.userCardCall.Composite(baseOwnedCardId, consumeOwnedCardIds).Call();
			return result;
		}

		/// <summary>
		/// カードを進化する
		/// </summary>
		/// <param name="ownedCardId">Owned card identifier.</param>
		public Future<EvolutionResponseInfo> Evolution(long ownedCardId)
		{
			// Only sends the request; EvolutionEnumerator is the variant that also applies the
			// response's UpdateCache.
			UnityEngine.Debug.LogError("this function will not update cache! use EvolutionEnumerator");
			Future<EvolutionResponseInfo> result = this.userCardCall.Evolution(ownedCardId).Call();
			return result;
		}

		/// <summary>
		/// カードを限界突破する
		/// </summary>
		/// <param name="ownedCardId">Owned card identifier.</param>
		public Future<LimitBreakResponseInfo> LimitBreak(long ownedCardId)
		{
			// Only sends the request; LimitBreakEnumerator is the variant that also applies the
			// response's UpdateCache.
			UnityEngine.Debug.LogError("this function will not update cache! use LimitBreakEnumerator");
			Future<LimitBreakResponseInfo> result = this.userCardCall.LimitBreak(ownedCardId).Call();
			return result;
		}

		/// <summary>
		/// 自分の陳列カードを保存する	
		/// </summary>
		/// <param name="cards">Cards.</param>
		public Future<SetFlauntDeckResponseInfo> PostOwnFlantCards(List<DeckCardInfo> cards)
		{
			// Sends the cards exactly as given and writes no flaunt cache; SetFlauntParams builds
			// on this method and adds that cache step.
			Future<SetFlauntDeckResponseInfo> result = this.userCardCall.SetFlauntDeck(cards).Call();
			return result;
		}

		/// <summary>
		/// 自分の陳列カードを確認する
		/// </summary>
		public Future<FlauntOwnedCardResponseInfo> FlauntOwnedCard()
		{
			return this.userCardCall.FlauntOwnedCard().Call();
		}

		public Belretec.Network.API.Models.Requests.FlauntOwnedCardRequestInfo makeFlauntOwnedCardRequestInfo() {
			return this.userCardCall.makeFlauntOwnedCardRequestInfo();
		}

		/// <summary>
		/// 陳列デッキを参照する
		/// </summary>
		/// <param name="userId">ユーザーID</param>
		public Future<GetFlauntCardResponseInfo> FlauntCards(long userId)
		{
			return this.userCardCall.GetFlauntCard(userId).Call();
		}

		public Belretec.Network.API.Models.Requests.GetFlauntCardRequestInfo makeGetFlauntCardRequestInfo(long userId) {
			return this.userCardCall.makeGetFlauntCardRequestInfo(userId);
		}

		/// <summary>
		/// デッキ情報を更新する
		/// </summary>
		/// <param name="selfDeckId">デッキID</param>
		/// <param name="formationId">フォーメーションID</param>
		/// <param name="ownedCardIds">所持カードのOwnedCardIdリスト</param>
		public Future<SetDeckParamsResponseInfo> SetDeckParams(int selfDeckId, long formationId, List<long> ownedCardIds)
		{
			// OwnedCardId一覧からDeckCardInfo一覧を作る
			List<DeckCardInfo> deckCards = DecksCache.Instance.GetDeckCardInfoList(ownedCardIds);
			// The cards sent come from DecksCache lookups, while the cache afterwards stores the
			// caller's own id list, so both SetDeckParams overloads end with the same
			// SetOwnedCardIdList call for selfDeckId.
			Future<SetDeckParamsResponseInfo> result = this.userCardCall.SetDeckParams(selfDeckId, formationId, deckCards).Call();

			List<long> copiedOwnedCardIds = new List<long>(ownedCardIds);
			result.OnSuccess(delegate (SetDeckParamsResponseInfo info)
			{
				// CacheにOwnerdCardIDを保存する
				DecksCache.Instance.SetOwnedCardIdList(copiedOwnedCardIds, selfDeckId);
			});

			return result;
		}

		/// <summary>
		/// フラントのカードを更新する
		/// </summary>
		/// <param name="ownedCardIds">所持カードのOwnedCardIdリスト</param>
		public Future<SetFlauntDeckResponseInfo> SetFlauntParams(List<long> ownedCardIds)
		{
			// OwnedCardId一覧からDeckCardInfo一覧を作る
			List<DeckCardInfo> deckCards = DecksCache.Instance.GetDeckCardInfoList(ownedCardIds);
			// Reuses PostOwnFlantCards for the request and adds the FlauntCardsCache update on
			// success; no deck id is involved, unlike SetDeckParams.
			Future<SetFlauntDeckResponseInfo> result = this.PostOwnFlantCards(deckCards);

			List<long> copiedOwnedCardIds = new List<long>(ownedCardIds);
			result.OnSuccess(delegate (SetFlauntDeckResponseInfo info)
			{
				// CacheにOwnerdCardIDを保存する
				FlauntCardsCache.Instance.SetOwnedCardIdList(copiedOwnedCardIds);
			});

			return result;
		}


		/// <summary>
		/// 売却後処理付き
		/// </summary>
		public IEnumerator SellEnumerator(List<long> sellOwnedCards, Action<Result<SellResponseInfo>> callback)
		{
			// The method does not yield, so this request starts as soon as SellEnumerator is
			// called, not when the returned enumerator is first iterated.
			Future<SellResponseInfo> future = this.userCardCall.Sell(sellOwnedCards).Call();
			// Snapshot of the sold ids, so later changes to the caller's list do not alter what is
			// removed from the cache.
			List<long> copiedSellOwnedCardIds = new List<long>(sellOwnedCards);

			return future.CoComplete(result =>
			{
				// On failure both cache steps are skipped, but callback still receives the failed
				// result.
				if (result.Success)
				{
					// Cacheを更新
					result.Result.UpdateCache();

					// キャッシュ上から売却したカード削除
					OwnedCardsCache.Instance.Repatrate(copiedSellOwnedCardIds);
				}

				// Runs after the cache steps, so a callback reading OwnedCardsCache already sees
				// the sold cards removed.
				callback.SafeCall(result);
			});
		}

		/// <summary>
		/// 進化後処理付き
		/// </summary>
		public IEnumerator EvolutionEnumerator(long ownedCardId, Action<Result<EvolutionResponseInfo>> callback)
		{
			Future<EvolutionResponseInfo> future = this.userCardCall.Evolution(ownedCardId).Call();

			return future.CoComplete(result =>
			{
				// Only the response's own UpdateCache is applied; unlike SellEnumerator, no ids
				// are removed from OwnedCardsCache.
				if (result.Success)
				{
					result.Result.UpdateCache();
				}

				callback.SafeCall(result);
			});
		}

		/// <summary>
		/// 限界突破後処理付き
		/// </summary>
		public IEnumerator LimitBreakEnumerator(long ownedCardId, Action<Result<LimitBreakResponseInfo>> callback)
		{
			Future<LimitBreakResponseInfo> future = this.userCardCall.LimitBreak(ownedCardId).Call();

			return future.CoComplete(result =>
			{
				// Same flow as EvolutionEnumerator: the cache is updated only on success, and
				// callback is called in every case afterwards.
				if (result.Success)
				{
					result.Result.UpdateCache();
				}

				callback.SafeCall(result);
			});
		}
	}
}
