/*
 * Builds the card and deck API requests on a BelretecClient and returns each APIRequest unsent.
 * Listing and lookup methods issue GETs and append a deck or user id to the path where one is
 * needed. Their make...RequestInfo companions return matching request info objects without
 * touching the client. Deck edits, locks, sales, composition, evolution and limit breaks are
 * POSTs. Their dictionary bodies use the parameter names as keys and pass lists as given. No state
 * is held beyond the client.
 */
using System.Collections.Generic;
using Elrezo.Json;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network.API.Calls
{
    public class UserCardCall
    {
        /// <summary>
        /// Assigned in the constructor only; every request method goes through it.
        /// </summary>
        private BelretecClient client;

        public UserCardCall(BelretecClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// 全てのカード
        /// </summary>
        /// <returns></returns>
        public APIRequest<EncyclopediaResponseInfo> Encyclopedia()
        {
            return client.Get<EncyclopediaResponseInfo>("/api/user_card/encyclopedia");
        }

        public EncyclopediaRequestInfo makeEncyclopediaRequestInfo()
        {
            return new EncyclopediaRequestInfo();
        }
        /// <summary>
        /// 所有しているカード一覧
        /// </summary>
        /// <returns></returns>
        public APIRequest<OwnedCardsResponseInfo> OwnedCards()
        {
            return client.Get<OwnedCardsResponseInfo>("/api/user_card/owned_cards");
        }

        public OwnedCardsRequestInfo makeOwnedCardsRequestInfo()
        {
            return new OwnedCardsRequestInfo();
        }
        /// <summary>
        /// 編成一覧
        /// </summary>
        /// <returns></returns>
        public APIRequest<AllDecksResponseInfo> AllDecks()
        {
            return client.Get<AllDecksResponseInfo>("/api/user_card/all_decks");
        }

        public AllDecksRequestInfo makeAllDecksRequestInfo()
        {
            return new AllDecksRequestInfo();
        }
        /// <summary>
        /// デッキ名の変更
        /// </summary>
        /// <param name="selfDeckId">selfDeckId</param>
        /// <param name="newName">新しいデッキ名</param>
        /// <returns></returns>
        public APIRequest<DeckRenameResponseInfo> DeckRename(int selfDeckId, string newName)
        {
            // Both keys are always sent; the deck is picked by the caller's own deck id.
            var body = new Dictionary<string, object>
            {
                {"selfDeckId", selfDeckId},
                {"newName", newName},
            };
            return client.Post<DeckRenameResponseInfo>("/api/user_card/deck_rename", body);
        }
        /// <summary>
        /// 編成情報セット
        /// </summary>
        /// <param name="selfDeckId">selfDeckId</param>
        /// <param name="cards">cards</param>
        /// <param name="defaultFormationId">フォーメーションとしてデフォルト設定に利用</param>
        /// <returns></returns>
        public APIRequest<SetDeckParamsResponseInfo> SetDeckParams(int selfDeckId, long defaultFormationId, List<DeckCardInfo> cards)
        {
            // The cards list is placed under a single key as a whole, next to the two ids.
            var body = new Dictionary<string, object>
            {
                {"selfDeckId", selfDeckId},
                {"defaultFormationId", defaultFormationId},
                {"cards", cards},
            };
            return client.Post<SetDeckParamsResponseInfo>("/api/user_card/set/deck_params", body);
        }
        /// <summary>
        /// 編成情報
        /// </summary>
        /// <param name="selfDeckId">自分の編成デッキID</param>
        /// <returns></returns>
        public APIRequest<DeckResponseInfo> Deck(int selfDeckId)
        {
            // Deck(3) requests /api/user_card/deck/3; the id lives in the path, so no body is
            // sent.
            return client.Get<DeckResponseInfo>("/api/user_card/deck/" + selfDeckId);
        }

        public DeckRequestInfo makeDeckRequestInfo(int selfDeckId)
        {
            return new DeckRequestInfo(selfDeckId);
        }
        /// <summary>
        /// カードのロック
        /// </summary>
        /// <param name="lockOwnedCardIds">ロックしたいカードのid</param>
        /// <param name="unlockOwnedCardIds">ロック解除したいカードのid</param>
        /// <returns></returns>
        public APIRequest<LockResponseInfo> Lock(List<long> lockOwnedCardIds, List<long> unlockOwnedCardIds)
        {
            // Lock and unlock go in one request, so a caller can change both sets at once. Each
            // list appears under its key even when it is empty or null.
            var body = new Dictionary<string, object>
            {
                {"lockOwnedCardIds", lockOwnedCardIds},
                {"unlockOwnedCardIds", unlockOwnedCardIds},
            };
            return client.Post<LockResponseInfo>("/api/user_card/lock", body);
        }
        /// <summary>
        /// カードの売却
        /// </summary>
        /// <param name="sellOwnedCards">sellOwnedCards</param>
        /// <returns></returns>
        public APIRequest<SellResponseInfo> Sell(List<long> sellOwnedCards)
        {
            // The key sellOwnedCards carries a list of long ids, passed on unchanged.
            var body = new Dictionary<string, object>
            {
                {"sellOwnedCards", sellOwnedCards},
            };
            return client.Post<SellResponseInfo>("/api/user_card/sell", body);
        }
        /// <summary>
        /// カードの合成
        /// </summary>
        /// <param name="baseOwnedCardId">合成を受けるカードのID</param>
        /// <param name="consumeOwnedCardIds">消費されるカードのID</param>
        /// <returns></returns>
        public APIRequest<CompositeResponseInfo> Composite(long baseOwnedCardId, List<long> consumeOwnedCardIds)
        {
            // One base card id and a list of cards to consume travel together, so one request
            // covers one base card and any number of consumed cards.
            var body = new Dictionary<string, object>
            {
                {"baseOwnedCardId", baseOwnedCardId},
                {"consumeOwnedCardIds", consumeOwnedCardIds},
            };
            return client.Post<CompositeResponseInfo>("/api/user_card/composite", body);
        }
        /// <summary>
        /// カード進化
        /// </summary>
        /// <param name="ownedCardId">指定ownedCardId</param>
        /// <returns></returns>
        public APIRequest<EvolutionResponseInfo> Evolution(long ownedCardId)
        {
            // Evolution and LimitBreak below send the same single-key body and differ only in
            // path.
            var body = new Dictionary<string, object>
            {
                {"ownedCardId", ownedCardId},
            };
            return client.Post<EvolutionResponseInfo>("/api/user_card/evolution", body);
        }
        /// <summary>
        /// カード限界突破
        /// </summary>
        /// <param name="ownedCardId">指定ownedCardId</param>
        /// <returns></returns>
        public APIRequest<LimitBreakResponseInfo> LimitBreak(long ownedCardId)
        {
            var body = new Dictionary<string, object>
            {
                {"ownedCardId", ownedCardId},
            };
            return client.Post<LimitBreakResponseInfo>("/api/user_card/limit_break", body);
        }
        /// <summary>
        /// フォルト編成情報セット
        /// </summary>
        /// <param name="cards">cards</param>
        /// <returns></returns>
        public APIRequest<SetFlauntDeckResponseInfo> SetFlauntDeck(List<DeckCardInfo> cards)
        {
            // Takes only the card list, with no deck id, unlike SetDeckParams.
            var body = new Dictionary<string, object>
            {
                {"cards", cards},
            };
            return client.Post<SetFlauntDeckResponseInfo>("/api/user_card/set/flaunt_deck", body);
        }
        /// <summary>
        /// フォルトカード情報取得
        /// </summary>
        /// <returns></returns>
        public APIRequest<FlauntOwnedCardResponseInfo> FlauntOwnedCard()
        {
            return client.Get<FlauntOwnedCardResponseInfo>("/api/user_card/flaunt_owned_card");
        }

        public FlauntOwnedCardRequestInfo makeFlauntOwnedCardRequestInfo()
        {
            return new FlauntOwnedCardRequestInfo();
        }
        /// <summary>
        /// フォルトカード情報取得
        /// </summary>
        /// <returns></returns>
        public APIRequest<GetFlauntCardResponseInfo> GetFlauntCard(long userId)
        {
            // The user id goes into the path, so GetFlauntCard(7) requests
            // /api/user_card/get/flaunt_card/7; FlauntOwnedCard above takes no id.
            return client.Get<GetFlauntCardResponseInfo>("/api/user_card/get/flaunt_card/" + userId);
        }

        public GetFlauntCardRequestInfo makeGetFlauntCardRequestInfo(long userId)
        {
            return new GetFlauntCardRequestInfo(userId);
        }
    }
}
