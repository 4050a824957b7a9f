/*
 * Keeps the user's decks, fetched through the user card manager, as a cache keyed by each deck's
 * selfDeckId, and adds lookups and one local edit on top of it. Reads go through SafeGetById or
 * scan info.decks directly. SetOwnedCardIdList turns an ID list into deck cards with
 * GetDeckCardInfoList, stores the deck through info.SetDeck, then calls AfterUpdate.
 */
using Elrezo.Concurrent;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models;
using System.Collections.Generic;
using Elrezo;

namespace Belretec.Common.Cache {
	public class DecksCache : DictionaryCache<
        DecksCache,
        AllDecksResponseInfo,
        DeckInfo> {

		public DecksCache() {

		}

		public override Future<AllDecksResponseInfo> GetAPI() {
			return NetworkMaster.Instance.UserCardManager.AllDecks();
		}

		protected override RequestInfoBase<AllDecksResponseInfo> MakeRequestInfo() {
			return NetworkMaster.Instance.UserCardManager.makeAllDecksRequestInfo();
		}

		protected override long GetKey(DeckInfo value) {
			return value.selfDeckId;
		}
        
        protected override List<DeckInfo> GetList(AllDecksResponseInfo data) {
            return data.decks;
        }

        public string GetDeckName(long deckId) {
            // A deck that is not cached still yields a name: the one DeckInfo.EmptyDeck builds for
            // this ID.
            var deckInfoOption = SafeGetById(deckId);
            if (deckInfoOption.IsEmpty) {
                return DeckInfo.EmptyDeck(deckId).name;
            }

            var deckInfo = deckInfoOption.Get();
            return deckInfo.name;
        }

        public bool IsOwnedCardIncluding(long ownedCardId) {
            // Before any data has arrived info is null, and every card then counts as not being in
            // a deck.
            if (info == null) {
                return false;
            }
            foreach (var deckInfo in info.decks) {
                foreach (var deckCardInfo in deckInfo.cards) {
                    if (deckCardInfo.ownedCardId == ownedCardId) {
                        return true;
                    }
                }
            }
            return false;
        }

        public List<DeckCardInfo> GetDeckCardInfoList(List<long> ownedCardIdList) {
            List<DeckCardInfo> list = new List<DeckCardInfo>();
            for (int i = 0; i < ownedCardIdList.Count; ++i) {
                if (!OwnedCardInfo.IsValidId(ownedCardIdList[i])) {
                    continue;
                }
                DeckCardInfo deckCardInfo = new DeckCardInfo();
                deckCardInfo.ownedCardId = ownedCardIdList[i];
                // color takes the index in the input list, and skipped invalid IDs still count, so
                // for [a, invalid, b] card a gets 0 and b gets 2.
                deckCardInfo.color = i;
                list.Add(deckCardInfo);
            }
            return list;
        }

        public void SetOwnedCardIdList(List<long> ownedCardIdList, long deckId) {
            UnityEngine.Debug.Log("###");

            var deckInfoOption = DecksCache.Instance.SafeGetById(deckId);
            // A deck missing from the cache starts from DeckInfo.EmptyDeck(deckId), so the new
            // card list is applied either way.
            var deckInfo = deckInfoOption.IsEmpty ? DeckInfo.EmptyDeck(deckId) : deckInfoOption.Get();
            deckInfo.cards = GetDeckCardInfoList(ownedCardIdList);

            // info is used with no null check, so the deck data must be loaded before this is
            // called.
            info.SetDeck(deckInfo);

            AfterUpdate();
        }
    }
}
