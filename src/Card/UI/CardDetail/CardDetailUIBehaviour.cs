/*
 * Base behaviour for card detail views with three ways in: a master card id, an owned card id
 * looked up in OwnedCardsCache, or an owned card object. Each resolves the card data and the owned
 * values it can find, logs an error when a lookup fails, and still calls BuildCardDetailParts,
 * which subclasses override; the base version does nothing.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.CardDetail
{
    public class CardDetailUIBehaviour : MonoBehaviour
    {
        /// <summary>
        /// cardOption may be empty and the four values are null when no owned card is known, so
        /// overrides must handle both cases.
        /// </summary>
        protected virtual void BuildCardDetailParts(Elrezo.Option<CardData> cardOption, long? experience, long? rarityPoint, long? maxLevel, long? limitBreak)
        {
            //Empty implement
        }

        public string currentPassiveSkillIconPath;
        public string currentCardDetailImagePath;

        /// <summary>
        /// A master card has no owned state, so experience, rarity point, max level and limit break
        /// are all passed as null.
        /// </summary>
        public void SetCardId(long cardId)
        {
            Elrezo.Option<CardData> cardDataOption = CardStorage.Instance.GetDataById(cardId);
            if (cardDataOption.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindCardData(cardId));
            }
            BuildCardDetailParts(cardDataOption, null, null, null, null);
        }

        /// <summary>
        /// Card data comes from the cached owned card when it is found; otherwise it is None and
        /// every owned value stays null.
        /// </summary>
        public void SetOwnedCardId(long ownedCardId)
        {
            Elrezo.Option<Network.API.Models.OwnedCardInfo> ownedCardsResponseInfo = OwnedCardsCache.Instance.SafeGetById(ownedCardId);
            Elrezo.Option<CardData> cardDataOption = ownedCardsResponseInfo.IsDefined ? ownedCardsResponseInfo.Get().CardData : new Elrezo.None<CardData>();
            long? experience = null;
            long? rarityPoint = null;
            long? maxLevel = null;
            long? limitBreak = null;
            if (ownedCardsResponseInfo.IsDefined)
            {
                var ownedCardInfo = ownedCardsResponseInfo.Get();
                experience = ownedCardInfo.exp;
                rarityPoint = ownedCardInfo.rarityPoint;
                maxLevel = ownedCardInfo.MaxLevel;

                limitBreak = ownedCardInfo.LimitBreak;
            }

            // Only one error is logged: a missing owned card takes precedence over missing card
            // data.
            if (ownedCardsResponseInfo.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindOwnedCardInfo(ownedCardId));
            }
            else if (cardDataOption.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindCardData(ownedCardsResponseInfo.Get().cardId));
            }
            BuildCardDetailParts(cardDataOption, experience, rarityPoint, maxLevel, limitBreak);
        }

        /// <summary>
        /// Uses the object as given, without the cache; ownedCardInfo must not be null since its
        /// members are read unchecked.
        /// </summary>
        public void SetOwnedCardInfo(Network.API.Models.OwnedCardInfo ownedCardInfo)
        {
            Elrezo.Option<CardData> cardDataOption = ownedCardInfo.CardData;

            if (cardDataOption.IsEmpty)
            {
                Debug.LogError(CardErrorMessage.CannotFindCardData(ownedCardInfo.cardId));
            }
            BuildCardDetailParts(cardDataOption, ownedCardInfo.exp, ownedCardInfo.rarityPoint, ownedCardInfo.MaxLevel, ownedCardInfo.LimitBreak);
        }
    }
}
