/*
 * Shows one captain's panel in the growth report and animates its exp from the before card to the
 * after card. Init stores both cards, reads the level range and draws the gauge at the before exp.
 * ExpUp is then called repeatedly: it adds to currentGrowth and, when the current level band is
 * filled, moves up one level, recomputes the band and raises OnLvUpAction. The band is cached in
 * totalBaseExperience and maxNextExperience, which every gauge update reads.
 */
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Belretec.Network.API.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
    /// <summary>
    /// キャプテン成長・ステータス表示
    /// </summary>
    public class CaptainGrowthStatus : UnityEngine.MonoBehaviour
    {
        [SerializeField]
        private RectTransform paper;

        /// <summary>
        /// サムネイル表示用・ノード
        /// </summary>
        [SerializeField]
        private Transform thumbnail;

        /// <summary>
        /// サムネイルの背景画像
        /// </summary>
        [SerializeField]
        private Image thumbnailFrame;

        /// <summary>
        /// ・キャプテン名表示用テキスト
        /// </summary>
        [SerializeField]
        private Text heroName;

        /// <summary>
        /// パラメーターUI
        /// </summary>
        [SerializeField]
        private CardParameterUI parameterUI;

        /// <summary>
        /// 経験値ゲージ.
        /// </summary>
        [SerializeField]
        private Gauge experienceGauge;

        private CardData cardData;

        private OwnedCardInfo beforeCard;
        private OwnedCardInfo afterCard;
        private UnitColor color;
        private SkillHandler skillHandler;

        /// <summary>
        /// Starts at the before card's level and rises one step per filled band, never past
        /// maxLevel.
        /// </summary>
        private long currentLevel;
        private long maxLevel;
        /// <summary>
        /// maxNextExperience is the exp width of the current band; totalBaseExperience is the total
        /// exp where the band starts.
        /// </summary>
        private long maxNextExperience;
        private long totalBaseExperience;
        /// <summary>
        /// Exp added so far, relative to the before card's exp. It is a double so fractional
        /// per-frame steps add up.
        /// </summary>
        private double currentGrowth;

        /// <summary>
        /// カード(キャプテン)レベルアップ時に実行されるアクション
        /// ※バトル結果画面のキャプテンユニットにて、バンザイ等のモーションをさせるため.
        /// </summary>
        public event Action<CaptainGrowthStatus, bool> OnLvUpAction;

        public long MaxNextExperience
        {
            get { return maxNextExperience; }
        }

        public long BeforeExp
        {
            // Used by the list to find the captain with the lowest starting exp.
            get { return beforeCard.exp; }
        }

        public UnitColor Color
        {
            get { return color; }
        }

        protected void Start()
        {
            paper.CreateWindow();
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="captain">   対象キャプテン  </param>
        /// <param name="beforeCard"> ユーザーキャプテン情報 </param>
        /// <param name="afterCard">  キャプテン情報 </param>
        public void Init(Captain captain, OwnedCardInfo beforeCard, OwnedCardInfo afterCard)
        {
            this.beforeCard = beforeCard;
            this.afterCard = afterCard;

            color = captain.Color;

            cardData = captain.CardData;
            skillHandler = captain.skillHandler;

            currentLevel = beforeCard.Level;
            maxLevel = beforeCard.MaxLevel;

            UpdateMaxNextExperience();
            // The band must be computed first, because the gauge update subtracts
            // totalBaseExperience.
            UpdateByExperience(this.beforeCard.exp);

            var cardIconBuilder = ThumbnailCardAssets.Instance.InstantiateThumbnailCard(thumbnail.transform);
            cardIconBuilder.SetThumbnailByOwnedCardInfo(afterCard);
            cardIconBuilder.Build();

            var colorData = BaseStorage<ColorStorage, ColorData>.Instance.GetColorData((int)color);
            thumbnailFrame.LoadOrBlankFromResources(colorData.Get().DeckSelectFrameImagePath);
            // Falls back to an empty name when the card has no hero data.
            heroName.text = cardData.HeroData.Map(hero => hero.mainName).GetOrElse(string.Empty);
        }

        private void UpdateMaxNextExperience()
        {
            // Band bounds come from the experience table. At level 3 of max 10, the top is the
            // total exp for level 4 and the base is the total for level 3. At max level the
            // lookups use max and max-1, so the band keeps the width of the last level instead of
            // zero.
            var totalExperience = BaseStorage<ExperienceStorage, ExperienceData>.Instance
                    .SafeGetDataByLevel(Math.Min(maxLevel, currentLevel + 1)).totalExperience;
            totalBaseExperience = BaseStorage<ExperienceStorage, ExperienceData>.Instance
                    .SafeGetDataByLevel(Math.Min(maxLevel - 1, currentLevel)).totalExperience;

            maxNextExperience = totalExperience - totalBaseExperience;
        }

        private void UpdateByExperience(long currentTotalExperience)
        {
            // A temporary card info carrying the running exp is passed to the parameter UI
            // together with the before card.
            var tmpCardInfo = new OwnedCardInfo(
                beforeCard.id,
                beforeCard.cardId,
                currentTotalExperience,
                beforeCard.rarityPoint,
                beforeCard.locked,
                beforeCard.limitLevelRarityId);
            parameterUI.Set(beforeCard, tmpCardInfo);

            // The gauge shows exp into the current band: a total of 1250 with base 1000 and width
            // 500 shows 250 of 500.
            var currentNextExperience = currentTotalExperience - totalBaseExperience;
            experienceGauge.SetCurrent(currentNextExperience, maxNextExperience);
        }

        /// <summary>
        /// キャプテンを成長
        /// ※1キャラ強化対応.
        /// </summary>
        /// <param name="step">獲得した経験値分UPする量</param>
        /// <param name="skip">カード(キャプテン)UPをスキップするかどうか</param>
        public void ExpUp(double step, bool skip = false)
        {
            if (skip)
            {
                // Skip sets growth to the full difference at once, replacing whatever the steps
                // had added.
                currentGrowth = afterCard.exp - beforeCard.exp;
            }
            else
            {
                currentGrowth += step;
            }

            // At max level growth still accumulates, but the gauge and parameters are no longer
            // redrawn.
            if (currentLevel == maxLevel)
            {
                return;
            }

            // Fractional growth is truncated toward zero before it is added.
            var currentExp = beforeCard.exp + (long)currentGrowth;

            // Advances at most one level per call, even when currentExp crosses several
            // thresholds; further levels need further calls.
            if (currentExp - totalBaseExperience >= maxNextExperience)
            {   // 規定値に到達した場合
                var beforeLevel = currentLevel;
                var nextLevel = Math.Min(maxLevel, currentLevel + 1);

                // スキルレベルアップ時のメッセージ取得のため、レベルアップ前後でスキル文を取得して比較する
                var isSkillUp = skillHandler.GetExplanation(beforeLevel) != skillHandler.GetExplanation(nextLevel);

                currentLevel = nextLevel;
                UpdateMaxNextExperience();

                // The gauge is shown full at the moment of level-up. UpdateByExperience below then
                // redraws it against the new band.
                experienceGauge.SetCurrent(1, 1);

                // レベルアップ!
                OnLvUpAction.SafeCall(this, isSkillUp);
            }

            UpdateByExperience(currentExp);
        }
    }
}
