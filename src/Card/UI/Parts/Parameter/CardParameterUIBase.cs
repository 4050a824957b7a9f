/*
 * Gives the parameter views a way to turn an owned-card id into display inputs. The id is looked
 * up in the owned-card cache and copied into a small holder of an optional card data and nullable
 * numbers.
 */
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;

namespace Belretec.Card.UI.Parts.Parameter
{
    public class CardParameterUIBase : MonoBehaviour
    {
        /// <summary>
        /// Always returns a new holder. On a cache miss, cardOption is an empty None and all four
        /// numbers stay null.
        /// </summary>
        protected OwnedCardSource GetOwnedCardSource(long ownedCardId)
        {
            Option<OwnedCardInfo> optOwnedCardInfo = OwnedCardsCache.Instance.SafeGetById(ownedCardId);

            Option<CardData> cardOption = optOwnedCardInfo.IsDefined ? optOwnedCardInfo.Get().CardData : new None<CardData>();

            long? experience = null;
            long? rarityPoint = null;
            long? maxLevel = null;
            long? limitBreak = null;

            // The numbers are filled only from a found record, so they are either all set or all
            // null.
            if (optOwnedCardInfo.IsDefined)
            {
                var ownedCardInfo = optOwnedCardInfo.Get();
                experience = ownedCardInfo.exp;
                rarityPoint = ownedCardInfo.rarityPoint;
                maxLevel = ownedCardInfo.MaxLevel;
                limitBreak = ownedCardInfo.LimitBreak;
            }

            return new OwnedCardSource()
            {
                cardOption  = cardOption,
                experience  = experience,
                rarityPoint = rarityPoint,
                maxLevel    = maxLevel,
                limitBreak  = limitBreak
            };
        }
        
        /// <summary>
        /// A plain carrier for the values that SetBaseCardData takes, in the same order.
        /// </summary>
        protected class OwnedCardSource
        {
            public Option<CardData> cardOption;
            public long? experience;
            public long? rarityPoint;
            public long? maxLevel;
            public long? limitBreak;
        }
    }
}
