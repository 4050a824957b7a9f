/*
 * Shows a card's parameters by filling a fresh builder source and handing it to the serialized
 * builder. Each Set overload takes the card's data in a different form: an owned-card id looked up
 * through the base class, owned-card records, or loose values. Every overload calls builder.Init,
 * replaces builderSource, sets the base data, optionally sets new data so the builder can show
 * differences, and then calls builder.Build. The public builderSource keeps the last input until
 * the next Set call.
 */
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 汎用カードパラメーター表示部材
/// </summary>
namespace Belretec.Card.UI.Parts.Parameter
{
    public class CardParameterUI : CardParameterUIBase
    {
        // ビルダー
        [SerializeField] private CardParameterUIBuilder builder;
        
        //  ビルダー入力情報
        public CardParameterBuilderSource builderSource = new CardParameterBuilderSource();

        /// <summary>
        /// Shows a card looked up by owned-card id; when the id is not in the cache, the base data
        /// is passed as an empty option with null numbers.
        /// </summary>
        public void Set(long card)
        {
            // Init runs before every build so the builder's part references are set even if its
            // Awake has not run, for example while its GameObject is inactive.
            builder.Init();

            // As in the other overloads, builderSource is recreated here, so no new-state
            // data from an earlier Set call stays in it.
            builderSource = new CardParameterBuilderSource();
            OwnedCardSource cardSource = GetOwnedCardSource(card);

            //  ビルド入力情報の生成
            builderSource.SetBaseCardData(
                cardSource.cardOption,
                cardSource.experience,
                cardSource.rarityPoint,
                cardSource.maxLevel,
                cardSource.limitBreak);

            //  ビルド入力情報に合わせて再ビルド
            builder.Build(builderSource);
        }

        //  ユーザー所持カードセット用
        public void Set(OwnedCardInfo oldOwnedCardInfo, OwnedCardInfo newOwnedCardInfo = null)
        {
            builder.Init();

            //  ビルド入力情報の初期化
            builderSource = new CardParameterBuilderSource();

            // When oldOwnedCardInfo is null, no base data is set, so the fresh source holds only
            // the new data, if any.
            if (oldOwnedCardInfo != null)
                //  ビルド入力情報の生成
                builderSource.SetBaseCardData(
                    oldOwnedCardInfo.CardData,
                    oldOwnedCardInfo.exp,
                    oldOwnedCardInfo.rarityPoint,
                    oldOwnedCardInfo.MaxLevel,
                    oldOwnedCardInfo.LimitBreak);

            // Only when a new state is given are diffs shown.
            if (newOwnedCardInfo != null)
                builderSource.SetNewCardData(
                    newOwnedCardInfo.CardData,
                    newOwnedCardInfo.exp,
                    newOwnedCardInfo.rarityPoint,
                    newOwnedCardInfo.MaxLevel,
                    newOwnedCardInfo.LimitBreak);

            //  ビルド入力情報に合わせて再ビルド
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
            // As in Set(long), builderSource is replaced rather than reused.
            builder.Init();

            builderSource = new CardParameterBuilderSource();

            //  ビルド入力情報の生成
            builderSource.SetBaseCardData(
                oldCardOption,
                oldExperience,
                oldRarityPoint,
                oldMaxLevel,
                oldLimitBreak);

            // The new state depends on newCardOption alone. When it is null, newExperience and the
            // other new values are ignored even if they are passed.
            if (newCardOption != null)
                builderSource.SetNewCardData(
                    newCardOption,
                    newExperience,
                    newRarityPoint,
                    newMaxLevel,
                    newLimitBreak);

            //  ビルド入力情報に合わせて再ビルド
            builder.Build(builderSource);
        }
    }
}
