/*
 * Holds the tuning values for a rule-based AI and assembles a BasicAIBrain from them. Init
 * overwrites the field defaults with a stored parameter record. CreateAIBrain then passes the
 * current values into a captain selector, a position scorer wrapped by a position selector, an
 * operation-aim selector and an operation maker. Call Init first if the stored values are wanted;
 * otherwise the defaults below are used.
 */
using Belretec.Battle.AI;
using Belretec.Common.Storage;
using Elrezo;
using UnityEngine;

namespace Belretec.Battle.AI.ReleaseRuleBasic {
    public class ReleaseRuleBasicAIBrainFactory : AIBrainFactoryBase {
        
        /// <summary>
        /// These defaults stay in effect until Init finds a record.
        /// </summary>
        public float energeticHealthRatio = 0.50f;
        public float skillWeight = 1.2f;
        public float passiveWeight = 0.8f;
        public bool ignoreOpponentAction = false;
        public float pushPowerKillCaptainWeight = 1.2f;
        public float pushPowerKillableHealthPerAttack = 1.4f;
        public int quitOperationCount = 20;
        public int maxOperationCount = 30;
        public int targetComboCount = 5;
        public float pushPowerWeight = 1f;
        public int targetRowSword = 1;
        public int targetRowSpear = 3;
        public int targetRowBow = 2;
        public float targetRowAttenuation = 0.8f;
        public float targetRowWeight = 1f;

        public ReleaseRuleBasicAIBrainFactory() {}

        /// <summary>
        /// Permill integers become fractions by dividing by 1000f, so a stored 1200 gives 1.2 and
        /// 500 gives 0.5. The float literal keeps the division from truncating to an integer.
        /// </summary>
        override public void Init(long parameterId) {
            var o = ReleaseRuleBasicAIParameterStorage.Instance.GetDataById(parameterId);
            if (o.IsEmpty) {
                Debug.LogError("not found BasicAIParameter: " + parameterId);
                // This return comes before any assignment, so a failed lookup leaves every field
                // at its previous value instead of partly updated.
                return;
            }
            energeticHealthRatio = o.Value.energeticHealthRatioPermill / 1000f;
            skillWeight = o.Value.skillWeightPermill / 1000f;
            passiveWeight = o.Value.passiveWeightPermill / 1000f;
            ignoreOpponentAction = o.Value.ignoreOpponentAction;
            pushPowerWeight = o.Value.pushPowerWeightPermill / 1000f;
            pushPowerKillCaptainWeight = o.Value.pushPowerKillCaptainWeightPermill / 1000f;
            pushPowerKillableHealthPerAttack = o.Value.pushPowerKillableHealthPerAttack / 1000f;
            quitOperationCount = o.Value.quitOperationCount;
            maxOperationCount = o.Value.maxOperationCount;
            targetComboCount = o.Value.targetComboCount;
            targetRowSword = o.Value.targetRowSword;
            targetRowSpear = o.Value.targetRowSpear;
            targetRowBow = o.Value.targetRowBow;
            targetRowAttenuation = o.Value.targetRowAttenuationPermill / 1000f;
            targetRowWeight = o.Value.targetRowWeightPermill / 1000f;
        }

        /// <summary>
        /// AI思考エンジンを作成
        /// </summary>
        override public IAIBrain CreateAIBrain() {
            // Each call builds fresh component instances, so brains made by one factory share no
            // selector or maker objects.
            var captainSelector = new BasicCaptainAimSelector(
                energeticHealthRatio);
            // The brain never receives the position scorer directly; it goes to the position
            // selector along with the row and push-power settings.
            var positionScoreCalculator = new ReleaseRuleBasicPositionScoreWeightCalculator(
                skillWeight, passiveWeight, ignoreOpponentAction, pushPowerWeight, targetRowWeight);
            var positionSelector = new ReleaseRuleBasicCaptainPositionSelector(
                positionScoreCalculator, pushPowerKillCaptainWeight, pushPowerKillableHealthPerAttack,
                targetRowSword, targetRowSpear, targetRowBow, targetRowAttenuation);
            var operationAimSelector = new ReleaseRuleBasicOperationAimSelector();
            var operationMaker = new ReleaseRuleBasicOperationMaker(
                quitOperationCount, maxOperationCount, targetComboCount);
            var brain = new BasicAIBrain(captainSelector, positionSelector, operationAimSelector, operationMaker);
            return brain;
        }
        
    }
}
