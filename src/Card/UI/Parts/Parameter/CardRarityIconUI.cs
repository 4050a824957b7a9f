/*
 * Holds the rarity UI parts and sets up the rarity icon from several input shapes: an owned card
 * id, a pair of owned card records, a pair of ids, or raw values. Every overload calls
 * builder.Init first, then fills the builder source with base data and, when given, new data, and
 * finally calls Build. Base data describes the current card, and new data is optional comparison
 * data.
 */
using Belretec.Common.UI;
using Belretec.Card.UI.DeckDetail;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using UnityEngine;
using UnityEngine.UI;
using Elrezo;

namespace Belretec.Card.UI.Parts.Parameter
{
    /// <summary>
    /// Passed by value, so CardRarityIconBuilder keeps its own copy filled by its Init.
    /// </summary>
    public struct CardRarityIconUIParts
    {
        public Image rarityIconImage;

        public Text nextRarityPointText;
        public Gauge rarityPointGauge;

        //ランクアップ
        public Image rarityUpImage;
    }

    public class CardRarityIconUI : CardParameterUIBase
    {
        [SerializeField]
        CardRarityIconBuilder builder;

        /// <summary>
        /// Initialized at declaration so the field is never null before the first Set.
        /// </summary>
        private CardParameterBuilderSource builderSource = new CardParameterBuilderSource();

        public void Set(long card)
        {
            builder.Init();
            builderSource = new CardParameterBuilderSource();
            // Base data comes from the owned card found by id through the base class.
            var source = GetOwnedCardSource(card);
            builderSource.SetBaseCardData(
                source.cardOption, source.experience, source.rarityPoint, source.maxLevel, source.limitBreak);
            builder.Build(builderSource);
        }

        public void Set(OwnedCardInfo oldOwnedCardInfo, OwnedCardInfo newOwnedCardInfo)
        {
            builder.Init();
            builderSource = new CardParameterBuilderSource();
            builderSource.SetBaseCardData(
                oldOwnedCardInfo.CardData,
                oldOwnedCardInfo.exp, oldOwnedCardInfo.rarityPoint, oldOwnedCardInfo.MaxLevel, oldOwnedCardInfo.LimitBreak);

            // A null new record leaves only the base data, showing a single card with no
            // comparison.
            if(newOwnedCardInfo != null)
            {
                builderSource.SetNewCardData(
                    newOwnedCardInfo.CardData,
                    newOwnedCardInfo.exp, newOwnedCardInfo.rarityPoint, newOwnedCardInfo.MaxLevel, newOwnedCardInfo.LimitBreak);
            }
            builder.Build(builderSource);
        }

        public void Set(long oldCardId, long newCardId)
        {
            builder.Init();
            OwnedCardSource source = null;
            OwnedCardSource sorceNew = null;

            source = GetOwnedCardSource(oldCardId);
            builderSource.SetBaseCardData(
                source.cardOption, source.experience, source.rarityPoint, source.maxLevel, source.limitBreak);
            sorceNew = GetOwnedCardSource(newCardId);
            builderSource.SetNewCardData(
                sorceNew.cardOption, sorceNew.experience, sorceNew.rarityPoint, sorceNew.maxLevel, sorceNew.limitBreak);
            builder.Build(builderSource);
        }

        public void Set(
            Option<CardData> oldCardOption,
            long? oldExperience,
            long? oldRarityPoint,
            long? oldMaxLevel,
            long? oldLimitBreak,
            Option<CardData> newCardOption = null,
            long? newExperience = null,
            long? newRarityPoint = null,
            long? newMaxLevel = null,
            long? newLimitBreak = null)
        {
            builder.Init();
            builderSource = new CardParameterBuilderSource();
            builderSource.SetBaseCardData(oldCardOption, oldExperience, oldRarityPoint, oldMaxLevel, oldLimitBreak);

            // Only a null option skips the new data; an explicit empty option is still passed in
            // as new data.
            if(newCardOption != null)
            {
                builderSource.SetNewCardData(newCardOption, newExperience, newRarityPoint, newMaxLevel, newLimitBreak);
            }
            builder.Build(builderSource);
        }
    }
}
