/*
 * Supplies the weights that scale each shape score when captain position boards are built. The
 * base class returns fixed numbers. Init copies delegates to its virtual methods into a
 * PositionScoreWeight, so a subclass's overrides are what the selector calls. The release subclass
 * takes its tuning values in the constructor. Its Recalculate stores the captain aims, the alive
 * own captain count and the range of mean attack damage on each side, and the overrides read these
 * whenever a delegate runs. For opponent actions the subclass returns negated forms, or 0 when
 * ignoreOpponentAction is set.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.AI.ReleaseRuleBasic
{
    public class PositionScoreWeightCalculator
    {
        public PositionScoreWeightCalculator()
        {
        }

        public virtual void Recalculate(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims)
        {
        }

        /// <summary>
        /// The delegates point at this instance's virtual methods. Overrides, and any state
        /// Recalculate sets later, are therefore seen without calling Init again.
        /// </summary>
        public void Init(ReleaseRuleBasicCaptainPositionSelector.PositionScoreWeight model)
        {
            model.SelfToSelfSkillWeight = SelfToSelfSkillWeight;
            model.SelfToSelfPassiveWeight = SelfToSelfPassiveWeight;
            model.SelfToOpponentAttackWeight = SelfToOpponentAttackWeight;
            model.SelfToOpponentSkillWeight = SelfToOpponentSkillWeight;
            model.SelfToOpponentPassiveWeight = SelfToOpponentPassiveWeight;
            model.OpponentToSelfAttackWeight = OpponentToSelfAttackWeight;
            model.OpponentToSelfSkillWeight = OpponentToSelfSkillWeight;
            model.OpponentToSelfPassiveWeight = OpponentToSelfPassiveWeight;
            model.PushPowerWeight = PushPowerWeight;
            model.FrontRowWeight = FrontRowWeight;
        }

        /// <summary>
        /// Defaults used when no subclass overrides them. Among the pair weights, self skills on
        /// opponents weigh most, at 15.
        /// </summary>
        protected virtual float SelfToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 8;
        }
        protected virtual float SelfToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5;
        }
        protected virtual float SelfToOpponentAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 8;
        }
        protected virtual float SelfToOpponentSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 15;
        }
        protected virtual float SelfToOpponentPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5;
        }
        protected virtual float OpponentToSelfAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 3;
        }
        protected virtual float OpponentToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5;
        }
        protected virtual float OpponentToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 3;
        }
        protected virtual float PushPowerWeight()
        {
            return 20;
        }
        protected virtual float FrontRowWeight(WeaponType weaponType)
        {
            return 1;
        }
    }

    public class ReleaseRuleBasicPositionScoreWeightCalculator : PositionScoreWeightCalculator
    {
        private float skillWeight;
        private float passiveWeight;
        private bool ignoreOpponentAction;
        private float pushPowerWeight;
        private float targetRowWeight;

        private Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims;
        private int selfAliveCaptainCount;
        /// <summary>
        /// Range of mean base attack damage among alive captains. Recalculate updates it, and
        /// CalcScale reads it through the two CalcAttackWeight methods.
        /// </summary>
        private int selfMaxMeanBaseAttack;
        private int selfMinMeanBaseAttack;
        private int opponentMaxMeanBaseAttack;
        private int opponentMinMeanBaseAttack;

        public ReleaseRuleBasicPositionScoreWeightCalculator(float skillWeight, float passiveWeight, bool ignoreOpponentAction, float pushPowerWeight, float targetRowWeight)
        {
            this.skillWeight = skillWeight;
            this.passiveWeight = passiveWeight;
            this.ignoreOpponentAction = ignoreOpponentAction;
            this.pushPowerWeight = pushPowerWeight;
            this.targetRowWeight = targetRowWeight;
        }

        public override void Recalculate(BasicAIBrain brain, Dictionary<UnitColor, BasicAIBrain.CaptainAim> captainAims)
        {
            var selfAliveCaptainUnits = brain.SelfAliveCaptainUnits;
            this.selfAliveCaptainCount = selfAliveCaptainUnits.Count;
            this.captainAims = captainAims;
            // Max and min fold into the stored fields, which start at 0 and are not reset, so the
            // range only widens across calls. With positive damage values the minimum stays 0.
            // Example: damages 10 and 20 give min 0 and max 20, so a captain with 10 maps to 0.75.
            foreach (var my in selfAliveCaptainUnits)
            {
                var meanAttack = my.captain.BaseMeanAttackDamage;
                selfMaxMeanBaseAttack = Mathf.Max(selfMaxMeanBaseAttack, meanAttack);
                selfMinMeanBaseAttack = Mathf.Min(selfMinMeanBaseAttack, meanAttack);
            }
            foreach (var opponent in brain.OpponentAliveCaptainUnitsEnumerable)
            {
                var meanAttack = opponent.captain.BaseMeanAttackDamage;
                opponentMaxMeanBaseAttack = Mathf.Max(opponentMaxMeanBaseAttack, meanAttack);
                opponentMinMeanBaseAttack = Mathf.Min(opponentMinMeanBaseAttack, meanAttack);
            }
        }

        protected float CalcAttackWeightInSelfCaptains(CaptainUnit captainUnit)
        {
            return CalcScale(captainUnit.captain.BaseMeanAttackDamage, selfMinMeanBaseAttack, selfMaxMeanBaseAttack, 0.5f, 1f);
        }

        protected float CalcAttackWeightInOpponentCaptains(CaptainUnit captainUnit)
        {
            return CalcScale(captainUnit.captain.BaseMeanAttackDamage, opponentMinMeanBaseAttack, opponentMaxMeanBaseAttack, 0.5f, 1f);
        }

        /// <summary>
        /// Maps src linearly from [min, max] onto [destMin, destMax]. Equal bounds return the
        /// midpoint instead of dividing by zero. Example: src 15 in [10, 20] mapped onto [0.5, 1]
        /// gives 0.75. Values outside the range extrapolate past the destination bounds.
        /// </summary>
        protected float CalcScale(int src, int min, int max, float destMin, float destMax)
        {
            if (min == max)
            {
                return (destMin + destMax) / 2;
            }
            return destMin + (destMax - destMin) * (src - min) / (max - min);
        }

        protected override float SelfToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return skillWeight;
        }
        protected override float SelfToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            // The weight is proportional to the target's Health over BaseHealth; at full health it
            // equals passiveWeight.
            return passiveWeight * target.captain.Health / target.captain.BaseHealth;
        }
        protected override float SelfToOpponentAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            // At full health the health factor is 0.5, and it rises toward 1.5 as health falls.
            // The actor's attack scale, 0.5 to 1 for captains within the stored range, multiplies
            // it.
            return 1.0f * (1.5f - target.captain.Health / target.captain.BaseHealth) * CalcAttackWeightInSelfCaptains(actor);
        }
        protected override float SelfToOpponentSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return skillWeight * (1.5f - target.captain.Health / target.captain.BaseHealth);
        }
        protected override float SelfToOpponentPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return passiveWeight * target.captain.Health / target.captain.BaseHealth;
        }
        protected override float OpponentToSelfAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (ignoreOpponentAction)
            {
                return 0;
            }

            var targetAimType = captainAims[target.Color].captainAimType;
            switch (targetAimType)
            {
                case BasicAIBrain.CaptainAimType.Defend:
                    // Divides by count minus 2, so 2 or fewer alive captains are treated separately
                    // to avoid dividing by zero or giving a positive weight.
                    if (selfAliveCaptainCount <= 2)
                    {
                        return -1;
                    }
                    // Example: with 4 alive own captains, a Defend target gets -0.5.
                    return -1.0f / (selfAliveCaptainCount - 2);
                default:
                    // Otherwise the penalty grows as the target loses health. At full health it is
                    // -1.1 times the opponent actor's attack scale, so -0.825 at scale 0.75.
                    return -1.0f * (2.1f - target.captain.Health / target.captain.BaseHealth) * CalcAttackWeightInOpponentCaptains(actor);
            }
        }
        protected override float OpponentToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (ignoreOpponentAction)
            {
                return 0;
            }

            var targetAimType = captainAims[target.Color].captainAimType;
            switch (targetAimType)
            {
                case BasicAIBrain.CaptainAimType.Defend:
                    if (selfAliveCaptainCount <= 2)
                    {
                        return -1;
                    }
                    // Defend targets share the skill penalty across alive captains beyond two, as
                    // in the attack weight. With 2 or fewer alive captains it is a flat -1 rather
                    // than -skillWeight.
                    return -skillWeight / (selfAliveCaptainCount - 2);
                default:
                    return -skillWeight * (1.8f - target.captain.Health / target.captain.BaseHealth);
            }
        }
        protected override float OpponentToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (ignoreOpponentAction)
            {
                return 0;
            }

            // At full health this is -0.4 × passiveWeight.
            return -passiveWeight * (1.8f - target.captain.Health / target.captain.BaseHealth) / 2;
        }
        protected override float PushPowerWeight()
        {
            // The selector applies this once per alive own captain. With three alive captains it
            // is applied three times, at a third of pushPowerWeight each.
            return pushPowerWeight / 3;
        }
        protected override float FrontRowWeight(WeaponType weaponType)
        {
            return targetRowWeight;
        }
    }
}
