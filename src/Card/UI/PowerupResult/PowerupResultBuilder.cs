/*
 * Fills the power-up result panel. Awake groups the inspector-assigned skill widgets into main and
 * passive part objects and creates a whole-card view under cardPosition. Build uses those objects,
 * so it must run after Awake. It passes the old and new states to the parameter UI, then redraws
 * the card, name, skills and school badge from the new card. Last, it chooses a bottom message by
 * result type. For item use and composition the message says the card can now awaken or break its
 * limit, or how much RP and EXP it still needs; for evolution it tells a limit break from an
 * awakening.
 */
using System;
using Belretec.Card.UI.CardDetail;
using Belretec.Card.UI.Parts;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models;
using JetBrains.Annotations;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.PowerupResult
{
    [UsedImplicitly]
    public class PowerupResultBuilder : CardDetailUIBehaviour
    {
        /// <summary>
        /// Awakening message; in the Evolution branch {0} receives the new card's rarity text.
        /// </summary>
        private const string EvolutionBottomMessageRarityUp = "<color=#BE420CFF>{0}</color>に覚醒しました";
        private const string EvolutionBottomMessageLimitBreak = "<color=#BE420CFF>限界突破</color>しました";

        private const string CompositionBottomMessageDefault =
            "あと<color=#BE420CFF>{0}RP</color>と<color=#BE420CFF>{1}EXP</color>ためると覚醒できます";

        private const string CompositionBottomMessageCanEvolve = "<color=#BE420CFF>覚醒可能</color>になりました";
        private const string CompositionBottomMessageCanBreakLimit = "<color=#BE420CFF>限界突破可能</color>になりました";
        /// <summary>
        /// {0} receives an already colored shortfall built from DiffFormat1 or DiffFormat2, so this
        /// wrapper adds no color of its own.
        /// </summary>
        private const string CompositionBottomMessageNotEnoughFoEvolution = "あと{0}ためると覚醒できます";
        /// <summary>
        /// Shortfall in one resource: {0} is the amount and {1} the unit, either "RP" or "EXP".
        /// </summary>
        private const string DiffFormat1 = "<color=#BE420CFF>{0}{1}</color>";
        /// <summary>
        /// Shortfall in both resources: {0} is the RP amount and {1} the EXP amount.
        /// </summary>
        private const string DiffFormat2 = "<color=#BE420CFF>{0}RP</color>と<color=#BE420CFF>{1}EXP</color>";

        [SerializeField] private RectTransform cardPosition;
        [SerializeField] private Image shcoolBadgeImage;

        [SerializeField] private Text mainNameText;
        [SerializeField] private Text subNameText;

        public Text mainSkillNameText;
        public Text mainSkillExplanationText;
        public Text mainSkillCostText;
        public Image mainSkillInitChargeLabelImage;
        public Text mainSkillInitChargeText;
        public Image mainSkillAreaImage;

        public Text passiveSkillNameText;
        public Text passiveSkillExplanationText;
        public Image passiveSkillIcon;
        public Image passiveSkillShadow;
        public Text passiveSkillNotice;

        public Text bottomMessageText;

        [SerializeField] private CardParameterUI parameterUI;

        private CardDetailParameterParts parameterParts;
        private CardDetailMainSkillParts mainSkillParts;
        private CardDetailPassiveSkillParts passiveSkillParts;

        /// <summary>
        /// Created once in Awake, and every later Build call redraws this same card view.
        /// </summary>
        private WholeCardBuilder cardBuilder;

        private void Awake()
        {
            // Bundles the serialized widgets so SetSkill can fill the main skill area and the
            // passive skill area from one object each.
            mainSkillParts = new CardDetailMainSkillParts
            {
                mainSkillNameText = this.mainSkillNameText,
                mainSkillExplanationText = this.mainSkillExplanationText,
                mainSkillCostText = this.mainSkillCostText,
                mainSkillInitChargeLabelImage = this.mainSkillInitChargeLabelImage,
                mainSkillInitChargeText = this.mainSkillInitChargeText,
                mainSkillAreaImage = this.mainSkillAreaImage
            };
            passiveSkillParts = new CardDetailPassiveSkillParts
            {
                passiveSkillNameText = this.passiveSkillNameText,
                passiveSkillExplanationText = this.passiveSkillExplanationText,
                passiveSkillIcon = this.passiveSkillIcon,
                passiveSkillShadow = this.passiveSkillShadow,
                passiveSkillNotice = this.passiveSkillNotice
            };

            // Created here rather than in Build, so repeated Build calls reuse one card view under
            // cardPosition.
            this.cardBuilder = CardPartsInstantiater.WholeCard(this.cardPosition);
        }

        /// <summary>
        /// newTarget is the card after the power-up and oldTarget the card before it; oldTarget is
        /// read only by the parameter comparison and the Evolution branch.
        /// </summary>
        public void Build(PowerupResultType type, OwnedCardInfo oldTarget, OwnedCardInfo newTarget,
            ItemData usedItemData = null)
        {
            // The parameter UI receives both states so it can show how each value changed.
            this.parameterUI.Set(oldTarget, newTarget);

            var cardData = newTarget.CardData;

            // Rarity stars and the limit-break mark are switched on before the redraw so the new
            // card shows them.
            this.cardBuilder.SetActiveRarityStarts(true);
            this.cardBuilder.SetActiveLimitBreakMark(true);

            // Draws the card from its master id and the new limit-break count.
            this.cardBuilder.Build(cardData.Get().id, newTarget.LimitBreak);

            this.SetName(cardData, this.mainNameText, this.subNameText);

            this.SetSkill(cardData, newTarget.exp, this.mainSkillParts, this.passiveSkillParts);

            this.SetSchoolBadge(cardData, this.shcoolBadgeImage);

            // Result types other than these three leave bottomMessageText as it was.
            switch (type)
            {
                case PowerupResultType.UseItem:
                case PowerupResultType.Composition:
                    var message = string.Empty;
                    var rarityData = this.parameterUI.builderSource.RaritySource();
                    var levelData = this.parameterUI.builderSource.LevelSource();
                    // Evolving is checked before limit breaking, so a card that qualifies for both
                    // shows only the awaken-ready message.
                    if (newTarget.CanEvolve)
                    {
                        message = CompositionBottomMessageCanEvolve;
                    }
                    else if (newTarget.CanDoLimitBreak)
                    {
                        message = CompositionBottomMessageCanBreakLimit;
                    }
                    else
                    {
                        // RP left before the next rarity, clamped at zero; an empty lookup also
                        // gives 0.
                        var nextRarityPoint = Math.Max(0, RarityData.GetNextRarityPoint(newTarget.rarityPoint).GetOrElse(0));
                        // The second argument is the number of levels left, MaxLevel minus Level;
                        // for example, a card at level 18 of 20 passes 2. The result is clamped at
                        // zero.
                        var nextExp = Math.Max(0, ExperienceStorage.Instance.GetNextExperience(newTarget.exp,
                            (int) (newTarget.MaxLevel - newTarget.Level)));
                        var diff = string.Empty;
                        // When one resource is already sufficient, only one amount is named: if
                        // nextExp is 0 and 30 RP remain, diff shows "30RP"; if nextExp is above 0,
                        // diff shows the EXP amount with the unit "EXP".
                        if (newTarget.HasExpNecessaryForEvolutionOrLimitBreak ||
                            newTarget.HasRarityPointNecessaryForEvolutionOrLimitBreak)
                        {
                            diff = DiffFormat1.Fmt(nextExp <= 0 ? nextRarityPoint : nextExp,
                                nextExp <= 0 ? "RP" : "EXP");
                        }
                        else
                        {
                            // Neither resource is sufficient, so both amounts are listed, for
                            // example 30RP and 120EXP.
                            diff = DiffFormat2.Fmt(nextRarityPoint, nextExp);
                        }

                        message = CompositionBottomMessageNotEnoughFoEvolution.Fmt(diff);
                    }

                    this.bottomMessageText.text = message;
                    break;

                case PowerupResultType.Evolution:
                    // The same card id with a different limitLevelRarityId is shown as a limit
                    // break; every other case is shown as an awakening.
                    if (newTarget.cardId == oldTarget.cardId &&
                        newTarget.limitLevelRarityId != oldTarget.limitLevelRarityId)
                    {
                        // 限界突破
                        this.bottomMessageText.text = EvolutionBottomMessageLimitBreak;
                    }
                    else
                    {
                        // 覚醒
                        this.bottomMessageText.text = EvolutionBottomMessageRarityUp.Fmt(newTarget.RarityText);
                    }

                    break;
            }
        }
    }
}
