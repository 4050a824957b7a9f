/*
 * Represents a saved deck and derives battle setup data from it. cards ties colors to owned cards:
 * totalCost resolves each one through OwnedCardsCache, NullableCards lays them out in ColorStorage
 * order, and GetInitPlacements combines them with the formation's default positions from
 * FormationPositionStorage. Static members give the last-used deck id, a fixed name string for the
 * latest deck, and an empty-deck factory.
 */
using UnityEngine;
using System.Collections.Generic;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using Belretec.Card;
using static Belretec.Battle.Square;
using Elrezo;

namespace Belretec.Network.API.Models
{
    [InfoType("DeckInfo")]
    public class DeckInfo : InfoBase
    {
        public long selfDeckId;
        public string name;
        public long defaultFormationId;
        public const long SiegeDeckId = 254;
        public List<DeckCardInfo> cards;

        public DeckInfo() {}

        public DeckInfo(
            long selfDeckId,
            string name,
						long defaultFormationId,
            List<DeckCardInfo> cards
        ){
            this.selfDeckId = selfDeckId;
            this.name = name;
						this.defaultFormationId = defaultFormationId;
            this.cards = cards;

        }

        public static string LatestDeckName = "最近使ったデッキ";

        public override string ToString()
        {
            return "DeckInfo ( "
                + "selfDeckId: " + selfDeckId + ", "
                + "name: " + name + ", "
								+ "defaultFormationId: " + defaultFormationId + ", "
                + "cards: " + cards + ")";
        }

        /// <summary>
        /// On each access, reads lastUseDeckId from the record that LastUseDeckStorage returns for
        /// LastUseDeckData.Battle.
        /// </summary>
        public static long LatestDeckId
        {
            get
            {
                var lastUseDeckData = LastUseDeckStorage.Instance.GetOrAddDataById(LastUseDeckData.Battle);
                return lastUseDeckData.lastUseDeckId;
            }
        }

        /// <summary>
        /// Sum of the cards' costs; a card missing from the owned-card cache is logged and adds
        /// nothing.
        /// </summary>
        public int totalCost
        {
            get
            {
                int r = 0;
                for (var i = 0; i < cards.Count; i++)
                {
                    Option<OwnedCardInfo> cardInfo =
                        OwnedCardsCache.Instance.SafeGetById(cards[i].ownedCardId);
                    if (cardInfo.IsEmpty)
                    {
                        Debug.LogError(CardErrorMessage.
                                       CannotFindOwnedCardInfo(cards[i].ownedCardId));
                    }
                    else
                    {
                        // A card that is found in the cache but lacks card data also adds 0,
                        // without any log.
                        r += cardInfo.Get().CardData.Map(c => c.cost).GetOrElse(0);
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Returns one entry per color in ColorStorage order, holding the owned card id of that
        /// color or null if the deck has none. With colors 1, 2 and 3 and cards of colors 1 and 3,
        /// the result is [id1, null, id3]. If two cards share a color, Find keeps the first.
        /// </summary>
        public List<long?> NullableCards
        {
            get
            {
                var l = new List<long?>();
                var colors = ColorStorage.Instance.GetAll();
                for (var i = 0; i < colors.Count; i++)
                {
                    DeckCardInfo deckCard = cards.Find( delegate(DeckCardInfo deckCardInfo) {
                        return deckCardInfo.color == colors[i].id;
                    });
                    l.Add(deckCard == null ? (long?)null : deckCard.ownedCardId);
                }
                return l;
            }
        }

        /// <summary>
        /// Builds a deck with the given id, a name made from that id, and no cards.
        /// defaultFormationId stays 0.
        /// </summary>
        public static DeckInfo EmptyDeck(long id)
        {
            var d = new DeckInfo();
            d.selfDeckId = id;
            d.name = DefaultDeckName(id);
            d.cards = new List<DeckCardInfo>();
            return d;
        }

        private static string DefaultDeckName(long id)
        {
            return "デッキ" + id;
        }

        public Dictionary<int, FormationPositionData>
            GetFormationPositionData()
        {
            return FormationPositionStorage.Instance
                .GetDefaultPositions(defaultFormationId);
        }

        /// <summary>
        /// Maps each card's color to the square for that color in the deck's default formation. A
        /// card whose color has no formation position makes the indexer throw KeyNotFoundException.
        /// Two cards of the same color make Add throw ArgumentException.
        /// </summary>
        public Dictionary<UnitColor, SquareLoc> GetInitPlacements()
        {
            var dict = new Dictionary<UnitColor, SquareLoc>(
                new UnitColorEqualityComparer())
                ;
            var fpDatas = GetFormationPositionData();
            for (var i = 0; i < cards.Count; i++)
            {
                DeckCardInfo card = cards[i];
                FormationPositionData data = fpDatas[card.color];
                dict.Add((UnitColor)card.color,
                         new SquareLoc(data.x, data.y));
            }
            return dict;
        }

    }
}
