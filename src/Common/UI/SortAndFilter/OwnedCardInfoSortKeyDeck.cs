/*
 * A sort key that ranks owned cards by where they sit in decks: the current deck first, then each
 * cached deck in list order, then the flaunt cards, then cards in none of these. The constructor
 * flag picks the current deck, which is the flaunt card list when set and otherwise the cards of
 * the DeckInfo.LatestDeckId deck. Each comparison reads the caches afresh and scores both cards
 * with GetPriority.
 */
using System.Collections.Generic;
using Elrezo;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using System;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyDeck : SortKey<OwnedCardInfo>
    {
        private bool isFlaunt;

        public OwnedCardInfoSortKeyDeck(bool isFlaunt) : base()
        {
            this.isFlaunt = isFlaunt;
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoDeck; } }

        public override string Name => "デッキ";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            Option<List<DeckInfo>> allDecks = DecksCache.Instance.SafeGetAll();
            Option<List<DeckCardInfo>> flaunts = FlauntCardsCache.Instance.SafeGet().Map((f) => f.cards);

            Option<List<DeckCardInfo>> currentDeck =
                isFlaunt
                    ? flaunts
                    : DecksCache.Instance.SafeGetById(DeckInfo.LatestDeckId).Map((deck) => deck.cards)
                ;

            // If either the current deck or the deck list is unavailable, every pair compares
            // equal.
            if (currentDeck.IsEmpty || allDecks.IsEmpty) return 0;

            // A missing flaunt list counts as empty and adds nothing to the priority range.
            var fl = flaunts.GetOrElse(new List<DeckCardInfo>());
            int p1 = GetPriority(t1, currentDeck.Get(), allDecks.Get(), fl);
            int p2 = GetPriority(t2, currentDeck.Get(), allDecks.Get(), fl);

            return p1 - p2;
        }

        /// <summary>
        /// 優先度高いのは大きな値にします。
        /// ソートアイコン押すたびに向きが反転するから、そういう計算式にしました。。
        /// 
        /// 優先度の扱いは 現在のデッキ＞デッキ1.2.3という順番とします。
        /// n枚目に入っているカードであるなら checkCount - n を返していき優先度を表します。
        /// 
        /// currentDeckにもdecksにも入っていない場合は -ownedCardInfo.id を返します。
        /// </summary>
        private int GetPriority(OwnedCardInfo card, List<DeckCardInfo> currentDeck, List<DeckInfo> decks, List<DeckCardInfo> flaunts)
        {
            int currentDeckCount = currentDeck.Count;
            // Example: 5 current-deck cards, 3 decks and 2 flaunt cards give 5*(1+3)+2 = 22.
            // Current-deck positions score 22 down to 18, deck 0 scores 17-j, deck 1 scores 12-j,
            // deck 2 scores 7-j, flaunt positions score 2 and 1, and any other card scores -id.
            int prioritySize = currentDeckCount * (1 + decks.Count) + flaunts.Count;

            for (int i = 0; i < currentDeck.Count; i++)
            {
                if (currentDeck[i].ownedCardId == card.id)
                {
                    return prioritySize - i;
                }
            }

            for (int i = 0; i < decks.Count; i++)
            {
                for (int j = 0; j < decks[i].cards.Count; j++)
                {
                    if (decks[i].cards[j].ownedCardId == card.id)
                    {
                        return prioritySize - currentDeckCount * (i + 1) - j;
                    }
                }
            }

            for (int i = 0; i < flaunts.Count; i++)
            {
                if (flaunts[i].ownedCardId == card.id)
                {
                    return prioritySize - currentDeckCount * (1 + decks.Count) - i;
                }
            }

            return -(int)card.id;
        }
    }
}
