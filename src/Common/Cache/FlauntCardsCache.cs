/*
 * Caches the user's flaunted owned cards, fetched through the user card manager and keyed by
 * ownedCardId. SetOwnedCardIdList replaces the whole card list locally, and IsOwnedCardIncluding
 * scans it.
 */
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using Elrezo;

namespace Belretec.Common.Cache {
    public class FlauntCardsCache : DictionaryCache<
        FlauntCardsCache,
        FlauntOwnedCardResponseInfo,
        DeckCardInfo> {

        public FlauntCardsCache() {

        }

        public override Future<FlauntOwnedCardResponseInfo> GetAPI() {
            return NetworkMaster.Instance.UserCardManager.FlauntOwnedCard();
        }

        protected override RequestInfoBase<FlauntOwnedCardResponseInfo> MakeRequestInfo() {
            return NetworkMaster.Instance.UserCardManager.makeFlauntOwnedCardRequestInfo();
        }

        protected override long GetKey(DeckCardInfo value) {
            return value.ownedCardId;
        }

        protected override List<DeckCardInfo> GetList(FlauntOwnedCardResponseInfo data) {
            return data.cards;
        }

        public void SetOwnedCardIdList(List<long> ownedCardIdList) {
            List<DeckCardInfo> list = new List<DeckCardInfo>();
            for (int i = 0; i < ownedCardIdList.Count; ++i) {
                long ownedCardId = ownedCardIdList[i];
                if (!OwnedCardInfo.IsValidId(ownedCardIdList[i])) {
                    continue;
                }
                // The index i comes from the input list and skipped invalid IDs still count, so
                // the indices in the result can have gaps.
                DeckCardInfo deckCardInfo = new DeckCardInfo(i, ownedCardId);
                list.Add(deckCardInfo);
            }
            // Creating info here lets a local edit work before any fetch has filled the cache; the
            // old card list is replaced, not merged.
            if (info == null) {
                info = new FlauntOwnedCardResponseInfo();
            }
            info.cards = list;
            AfterUpdate();
        }

        public bool IsOwnedCardIncluding(long ownedCardId) {
            // With no data yet the answer is false; otherwise this is a linear scan of info.cards.
            if (info == null) {
                return false;
            }
            foreach (var deckCardInfo in info.cards) {
                if (deckCardInfo.ownedCardId == ownedCardId) {
                    return true;
                }
            }
            return false;
        }
    }
}
