/*
 * Fills the solvent panel with a preview of the card after composition. It subscribes to the
 * selection manager, so any solvent or bench change rebuilds the panel from the current solvent.
 * The preview is a copy of the solvent's OwnedCardInfo whose exp and rarity points include the
 * bench totals. CardParameterUI shows the old and new values side by side, while the RP and exp
 * gauges show progress toward the next evolution or limit break. Missing or incomplete card data
 * falls back to placeholder text.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Elrezo;

using Belretec.Common.UI;
using Belretec.Common.Cache;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Card.UI.Composition
{
    public class SolventAreaBuilder : MonoBehaviour
    {
        public RectTransform windowPosition;
        public Text nameText;
        public CardParameterUI targetParameter;

        public Text rarityPointForMax;
        public Text rarityPointPercentageForMax;
        public Gauge rarityPointGaugeForMax;
        public Text experienceForMax;
        public Text experiencePercentageForMax;
        public Gauge experienceGaugeForEvolution;

        public Text alreadyMaxRarity;
        public Text CannotEvolveMessage;

        public CanvasGroup rpForEvolutionArea;
        public CanvasGroup expForEvolutionArea;

        private static readonly string CannotCompositeMore = "これ以上合成できません";
        private static readonly string CannotEarnRarityPoint = "これ以上RPを取得できません";
        private bool isInitialized;

        void Start ()
        {
            Init ();
        }

        /// <summary>
        /// The guard prevents subscribing twice, which would run Build twice per update. The
        /// subscriptions are never removed.
        /// </summary>
        void Init ()
        {
            if (isInitialized) {
                return;
            }
            isInitialized = true;
            var manager = CompositionRoot.Instance.selectionManager;
            manager.onSolventUpdated += Build;
            // The bench event's list is ignored. The rebuild uses the manager's current solvent,
            // because the bench totals change the preview.
            manager.onBenchUpdated += (List<long?> benchIdList) => {
                Build(manager.SolventOwnedCardId);
            };
        }

        /// <summary>
        /// A null id, a missing cache entry, or a card without card or hero data all fall back to
        /// the placeholder view.
        /// </summary>
        public void Build (long? ownedCardId)
        {
            if (ownedCardId == null) {
                BuildUndefined ();
                return;
            }

            Option<OwnedCardInfo> ownedInfoOption = OwnedCardsCache.Instance.SafeGetById (ownedCardId.Value);
            if (ownedInfoOption.IsEmpty) {
                Debug.LogError (CardErrorMessage.CannotFindOwnedCardInfo (ownedCardId.Value));
                BuildUndefined ();
                return;
            }

            var info = ownedInfoOption.Get();
            if (IsInvalidOwnedCardInfo (info)) {
                BuildUndefined ();
                return;
            }
            BuildDefiend (info);
        }

        private bool IsInvalidOwnedCardInfo (OwnedCardInfo info)
        {
            if (info.CardData.IsEmpty) {
                return true;
            }
            if (info.CardData.Get().HeroData.IsEmpty) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the text and gauges but leaves CannotEvolveMessage and the area alphas as last
        /// set.
        /// </summary>
        private void BuildUndefined ()
        {
            nameText.text = "？？？？";

            targetParameter.Set(null, null);
            rarityPointForMax.text = "？？？？";
            rarityPointPercentageForMax.text = "？？？？";
            rarityPointGaugeForMax.SetCurrent(0, 1, 0);
            experienceForMax.text = "？？？？";
            experiencePercentageForMax.text = "？？？？";
            experienceGaugeForEvolution.SetCurrent(0, 1, 0);
            alreadyMaxRarity.enabled = false;
        }

        /// <summary>
        /// The rarity total is cast to int for the constructor; for example, solvent rp 30 plus
        /// bench 45 gives 75. The other fields are copied, so the preview's level and thresholds
        /// come from the combined exp and rarity points.
        /// </summary>
        private void BuildDefiend (OwnedCardInfo info)
        {
            var totalRarityPoint = (int)(info.rarityPoint + ComputeAdditionalRarityPoint ());
            var totalExp = info.exp + ComputeAdditionalExperience ();

            var newInfo = new OwnedCardInfo(info.id, info.cardId, totalExp, totalRarityPoint, info.locked, info.limitLevelRarityId);
            BuildParameter (info, newInfo);
        }

        private void BuildParameter(OwnedCardInfo oldInfo, OwnedCardInfo newInfo)
        {
            nameText.text = oldInfo.CardData.FlatMap(card=>card.HeroData).Map(hero=>hero.mainName).GetOrElse("？？？？");

            targetParameter.Set (oldInfo, newInfo);

            // When neither evolution nor limit break is available, both progress areas are hidden.
            // The message says no more composition is possible if the new level is at max, and
            // otherwise that no more RP can be earned.
            if (!oldInfo.EvolvedStateOrDoneLimitBreakStateExists)
            {
                rpForEvolutionArea.alpha = 0;
                expForEvolutionArea.alpha = 0;
                CannotEvolveMessage.enabled = true;
                alreadyMaxRarity.enabled = false;
                CannotEvolveMessage.text = newInfo.MaxLevel == newInfo.Level ? CannotCompositeMore : CannotEarnRarityPoint;
            }
            else
            {
                CannotEvolveMessage.enabled = false;

                rpForEvolutionArea.alpha = 1;
                var rpNecessaryForMaxOption = newInfo.RarityPointNecessaryForEvolutionOrLimitBreak;
                if (rpNecessaryForMaxOption.IsDefined)
                {
                    var rpNecessaryForMax = rpNecessaryForMaxOption.Get();
                    // The remaining RP is clamped at 0 and the percentage capped at 100. For
                    // example, needing 200 with 150 shows "50" and 75%, while 260 shows "0" and
                    // 100% (130 floored, then capped).
                    rarityPointForMax.text = System.Math.Max(0, rpNecessaryForMax - newInfo.rarityPoint).ToString();
                    rarityPointPercentageForMax.text = "{0}%".Fmt(System.Math.Min(100, Mathf.FloorToInt(newInfo.rarityPoint * 100f / rpNecessaryForMax)));
                    rarityPointGaugeForMax.SetDestination(newInfo.rarityPoint, rpNecessaryForMax, 0);
                }
                var expNecessaryForMaxOption = newInfo.ExpNecessaryForEvolutionOrLimitBreak;
                expForEvolutionArea.alpha = 1;
                alreadyMaxRarity.enabled = false;

                if (expNecessaryForMaxOption.IsDefined)
                {
                    var expNecessaryForMax = expNecessaryForMaxOption.Get();
                    // Exp uses the same clamping. For example, needing 1000 with 333 shows "667"
                    // and 33%, since 33.3 is floored.
                    experienceForMax.text = System.Math.Max(0, expNecessaryForMax - newInfo.exp).ToString();
                    experiencePercentageForMax.text = "{0}%".Fmt(System.Math.Min(100, Mathf.FloorToInt(newInfo.exp * 100f / expNecessaryForMax)));
                    experienceGaugeForEvolution.SetDestination(newInfo.exp, expNecessaryForMax, 0);
                }
            }
        }

        /// <summary>
        /// Delegates to the selection manager so the preview uses the same bench totals as the rest
        /// of the screen.
        /// </summary>
        private long ComputeAdditionalRarityPoint ()
        {
            return CompositionRoot.Instance.selectionManager.ComputeAdditionalRarityPoint ();
        }

        private long ComputeAdditionalExperience ()
        {
            return CompositionRoot.Instance.selectionManager.ComputeAdditionalExperience ();
        }
    }
}
