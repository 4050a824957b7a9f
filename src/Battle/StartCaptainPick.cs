/*
 * Holds one captain card ID per unit color and turns them into a lookup table or a deck. GetRandom
 * instead picks from card storage, choosing one card per color at random among enabled captain
 * cards, so the same card can be picked for several colors. GetAsDeck matches the configured IDs
 * against the player's owned cards and sets each matched field to -1. Because of that, it changes
 * the component, and a second call finds no matches.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Battle
{
    public class StartCaptainPick : MonoBehaviour
    {
        public long redCardId;
        public long blueCardId;
        public long greenCardId;
        public long yellowCardId;
        public long cyanCardId;

        public static Dictionary<UnitColor, long> GetRandom()
        {
            Dictionary<UnitColor, long> retVal = new Dictionary<UnitColor, long>(new UnitColorEqualityComparer());
            List<CardData> all = CardStorage.Instance.GetAll().FindAll(obj => obj.Enabled && obj.isCaptain);
            foreach (var color in new List<UnitColor>{UnitColor.Red, UnitColor.Blue, UnitColor.Green, UnitColor.Yellow, UnitColor.Cyan})
            {
                retVal.Add(color, all.Random().id);
            }

            return retVal;
        }

        public Dictionary<UnitColor, long> GetCardIDs()
        {
            Dictionary<UnitColor, long> retVal = new Dictionary<UnitColor, long>(new UnitColorEqualityComparer());
            retVal.Add(UnitColor.Red, redCardId);
            retVal.Add(UnitColor.Blue, blueCardId);
            retVal.Add(UnitColor.Green, greenCardId);
            retVal.Add(UnitColor.Yellow, yellowCardId);
            retVal.Add(UnitColor.Cyan, cyanCardId);

            return retVal;
        }

        public DeckInfo GetAsDeck()
        {
            List<DeckCardInfo> cards = new List<DeckCardInfo>();
            // Each ID field is set to -1 after its first match, so an owned card with the same
            // card ID is not added twice for that color. If two colors share a card ID, one owned
            // card fills both slots. The slot number is the color's numeric value.
            List<OwnedCardInfo> ownedCards = OwnedCardsCache.Instance.SafeGet().Value.cards;
            for (int i = 0; i < ownedCards.Count; i++)
            {
                OwnedCardInfo card = ownedCards[i];

                if (card.cardId == redCardId)
                {
                    cards.Add(new DeckCardInfo((int)UnitColor.Red, card.id));
                    redCardId = -1;
                }
                if (card.cardId == blueCardId)
                {
                    cards.Add(new DeckCardInfo((int)UnitColor.Blue, card.id));
                    blueCardId = -1;
                }
                if (card.cardId == greenCardId)
                {
                    cards.Add(new DeckCardInfo((int)UnitColor.Green, card.id));
                    greenCardId = -1;
                }
                if (card.cardId == yellowCardId)
                {
                    cards.Add(new DeckCardInfo((int)UnitColor.Yellow, card.id));
                    yellowCardId = -1;
                }
                if (card.cardId == cyanCardId)
                {
                    cards.Add(new DeckCardInfo((int)UnitColor.Cyan, card.id));
                    cyanCardId = -1;
                }
            }

            // Fewer than five matches only logs an error, and the deck is still returned with
            // whatever was found. With only red and blue matched, it holds two cards; at most one
            // card per color can be added, so five is the maximum.
            if (cards.Count != 5)
            {
                Debug.LogError("Couldn't find IDs for all the cards in OwnedCardsCache!");
            }

            return new DeckInfo(1, "TestDeck", 1, cards);
        }
    }
}
