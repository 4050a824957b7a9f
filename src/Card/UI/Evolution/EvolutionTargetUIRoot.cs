/*
 * Shows the card picked as the evolution target. SetCard skips the work when the same owned card
 * id is already displayed. Otherwise it either builds the card image, name, parameters and
 * progress readouts from the OwnedCardInfo, or resets everything to placeholders. For a card that
 * can still evolve or limit-break, it shows the remaining rarity points and exp, percentages
 * capped at 100, and gauges. Otherwise it hides those areas and shows a fixed message. The
 * whole-card builder is created once and reused.
 */
using Belretec.Common.UI;
using Belretec.Card.UI.CardDetail;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI.Input.Single;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using System;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Belretec.Constants;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionTargetUIRoot : CardParameterUIBehaviour
    {
        [SerializeField]
        RectTransform cardTransform = null;

        [SerializeField]
        private Text rarityPointForMax = null;

        [SerializeField]
        private Text rarityPointPercentageForMax = null;

        [SerializeField]
        private Gauge rarityPointGaugeForMax = null;

        [SerializeField]
        private Text experienceForMax = null;

        [SerializeField]
        private Text experiencePercentageForMax = null;

        [SerializeField]
        private Gauge experienceGaugeForEvolution = null;

        [SerializeField]
        private Text nameText = null;

        [SerializeField]
        private CardParameterUI parameterUI = null;

        [SerializeField]
        private Text alreadyMaxRarity = null;

        [SerializeField]
        private Text CannotEvolveMessage = null;

        [SerializeField]
        private CanvasGroup rpForEvolutionArea = null;

        [SerializeField]
        private CanvasGroup expForEvolutionArea = null;

        /// <summary>
        /// A value of -1 means no card. Comparing it with the next id lets SetCard ignore repeated
        /// calls, including repeated nulls.
        /// </summary>
        long displayedId = -1;

        private static readonly string CannotEvolveMore = "これ以上覚醒できません";

        WholeCardBuilder wholeCardBuilder = null;

        public void Init()
        {
            BuildUndefined();
        }

        public void SetCard(OwnedCardInfo ownedCard)
        {
            var nextOwnedCardId = ownedCard != null ? ownedCard.id : -1;

            if (displayedId == nextOwnedCardId) return;
            displayedId = nextOwnedCardId;

            if (ownedCard != null)
            {
                BuildByOwnedCardInfo(ownedCard);
            }
            else
            {
                BuildUndefined();
            }
        }

        void BuildByOwnedCardInfo(OwnedCardInfo info)
        {
            // The builder is created on first use and reused across selections. BuildUndefined
            // rebuilds it only if it already exists.
            if(wholeCardBuilder == null)
            {
                wholeCardBuilder = CardPartsInstantiater.WholeCard(cardTransform);
            }
            wholeCardBuilder.Build(info);

            var tran = cardTransform.GetComponent<SingleTouchEventTrigger>();
            if (tran != null)
            {
                // Old listeners are cleared so that a long press opens the detail for the current
                // card only.
                tran.onLongPress.RemoveAllListeners();
                tran.onLongPress.AddListener(delegate
                {
                    CardDetailUI.OpenByOwnedCardId(info.id, this.gameObject.scene, true);
                    ISoundPlayableExtension.Play(SoundConst.OKSEPath);
                });
            }

            // The name falls back to the placeholder when either the card data or its hero data is
            // missing.
            nameText.text = info.CardData.FlatMap(card => card.HeroData).Map(hero => hero.mainName).GetOrElse("？？？？");

            // The parameter UI is first reset with nulls, the same call BuildUndefined uses,
            // before it receives the card.
            parameterUI.Set(null, null);
            parameterUI.Set(info, null);

            

            // When no evolved or limit-break state exists, both progress areas are faded out
            // through alpha and only the cannot-evolve message is shown.
            if (!info.EvolvedStateOrDoneLimitBreakStateExists)
            {
                rpForEvolutionArea.alpha = 0f;
                expForEvolutionArea.alpha = 0f;

                CannotEvolveMessage.enabled = true;
                alreadyMaxRarity.enabled = false;

                CannotEvolveMessage.text = CannotEvolveMore;
            }
            else
            {
                CannotEvolveMessage.enabled = false;

                rpForEvolutionArea.alpha = 1f;
                var rpForEvolutionOption = info.RarityPointNecessaryForEvolutionOrLimitBreak;
                int rpForEvolution;
                // If the required rarity points are undefined, the area is still shown, but its
                // texts and gauge keep their previous values.
                if (rpForEvolutionOption.IsDefined)
                {
                    rpForEvolution = rpForEvolutionOption.Get();
                    // Remaining points are clamped at 0, and the percentage is floored and capped
                    // at 100. For example, 30 of 40 gives 10 remaining and 75%, while 50 of 40
                    // gives 0 remaining and 100%.
                    rarityPointForMax.text = Math.Max(0, rpForEvolution - info.rarityPoint).ToString();
                    rarityPointPercentageForMax.text = "{0}%".Fmt(Math.Min(100, Mathf.FloorToInt(info.rarityPoint * 100.0F / rpForEvolution)));

                    // The gauge is reset to 0 of 1 before its destination is set to the current
                    // points out of the requirement.
                    rarityPointGaugeForMax.SetCurrent(0, 1);
                    rarityPointGaugeForMax.SetDestination(info.rarityPoint, rpForEvolution);
                }
                

                var expForEvolutionOption = info.ExpNecessaryForEvolutionOrLimitBreak;
                expForEvolutionArea.alpha = 1f;
                // The already-max-rarity text is hidden on both branches of this method.
                alreadyMaxRarity.enabled = false;

                long expForEvolution;
                if (expForEvolutionOption.IsDefined)
                {
                    expForEvolution = expForEvolutionOption.Get();
                    // Exp uses the same clamping, computed in long. For example, 1200 exp against
                    // a requirement of 1000 gives 0 remaining and 100%.
                    experienceForMax.text = (Math.Max(0, expForEvolution - info.exp)).ToString();
                    experiencePercentageForMax.text = "{0}%".Fmt(Math.Min(100, Mathf.FloorToInt(info.exp * 100.0F / expForEvolution)));
                    experienceGaugeForEvolution.SetCurrent(0, 1);
                    experienceGaugeForEvolution.SetDestination(info.exp, expForEvolution);
                }
            }
        }

        /// <summary>
        /// Resets every readout to placeholders and empties the gauges. It shows both areas with no
        /// messages, clears the long-press handler and marks nothing as displayed. Init uses it for
        /// the starting state.
        /// </summary>
        void BuildUndefined()
        {
            var tran = cardTransform.GetComponent<SingleTouchEventTrigger>();
            if (tran != null)
            {
                tran.onLongPress.RemoveAllListeners();
            }
            nameText.text = "？？？？";

            parameterUI.Set(null, null);

            experienceForMax.text = "？？？？";
            rarityPointForMax.text = "？？？？";

            rarityPointForMax.text = "？？？？";
            rarityPointPercentageForMax.text = "？？？";
            rarityPointGaugeForMax.SetCurrent(0, 1);
            rarityPointGaugeForMax.SetDestination(0, 1);

            experienceForMax.text = "？？？？";
            experiencePercentageForMax.text = "？？？";
            experienceGaugeForEvolution.SetCurrent(0, 1);
            experienceGaugeForEvolution.SetDestination(0, 1);

            alreadyMaxRarity.enabled = false;
            CannotEvolveMessage.enabled = false;
            rpForEvolutionArea.alpha = 1f;
            expForEvolutionArea.alpha = 1f;

            if(wholeCardBuilder != null)
            {
                // Build is given -1, the same value displayedId uses for no card.
                wholeCardBuilder.Build(-1);
            }

            // Resetting here means the next SetCard with a real card always rebuilds, even when
            // the reset came through Init.
            displayedId = -1;
        }
    }
}
