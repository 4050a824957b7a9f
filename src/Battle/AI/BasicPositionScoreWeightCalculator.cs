/*
 * Supplies position-scoring weights for the basic AI. It replaces the fixed defaults of
 * PositionScoreWeightCalculator with values derived from hit points, base attack and each own
 * captain's aim. Recalculate caches the alive own-captain count, the captain aims and the min/max
 * base mean attack of both sides. The weight methods read those cached fields, so Recalculate must
 * run before the model built by Init is used. Own actions weigh positive and opponent actions on
 * own captains weigh negative; ignoreOpponentAction turns all three opponent-to-self weights into
 * 0.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

using WeaponType = Belretec.Common.Enum.WeaponType;

namespace Belretec.Battle.AI
{
    public class BasicPositionScoreWeightCalculator : PositionScoreWeightCalculator
    {

        /// <summary>
        /// skillWeight and passiveWeight scale the skill and passive weights; skillWeight also sets
        /// MovementDistanceWeight.
        /// </summary>
        private float skillWeight;
        private float passiveWeight;
        private bool ignoreOpponentAction;

        // 再計算
        private Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> captainAims;
        private int selfAliveCaptainCount;
        private int selfMaxMeanBaseAttack;
        private int selfMinMeanBaseAttack;
        private int opponentMaxMeanBaseAttack;
        private int opponentMinMeanBaseAttack;


        public BasicPositionScoreWeightCalculator(float skillWeight, float passiveWeight, bool ignoreOpponentAction)
        {
            this.skillWeight = skillWeight;
            this.passiveWeight = passiveWeight;
            this.ignoreOpponentAction = ignoreOpponentAction;
        }

        public override void Recalculate(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> captainAims)
        {
            var aliveCaptains = brain.SelfAliveCaptainUnits;
            // selfは味方を前提とする
            this.selfAliveCaptainCount = aliveCaptains.Count();

            // Kept so the opponent-to-self weights can look up the target's aim by color; a target
            // color missing from it throws.
            this.captainAims = captainAims;

            foreach (var aliveCaptain in aliveCaptains)
            {
                int meanAttackDamage = aliveCaptain.captain.BaseMeanAttackDamage;
                this.selfMaxMeanBaseAttack = Mathf.Max(this.selfMaxMeanBaseAttack, meanAttackDamage);
                this.selfMinMeanBaseAttack = Mathf.Min(this.selfMinMeanBaseAttack, meanAttackDamage);
            }


            foreach (var opponentCaptain in brain.OpponentAliveCaptainUnitsEnumerable)
            {
                int meanAttackDamage = opponentCaptain.captain.BaseMeanAttackDamage;
                this.opponentMaxMeanBaseAttack = Mathf.Max(this.opponentMaxMeanBaseAttack, meanAttackDamage);
                this.opponentMinMeanBaseAttack = Mathf.Min(this.opponentMinMeanBaseAttack, meanAttackDamage);
            }
        }


        /// <summary>
        /// selfが攻撃するときのプレイヤー係数を計算する
        /// </summary>
        protected float CalcAttackWeightInSelfCaptains(CaptainUnit captainUnit)
        {
            // Maps the actor's base mean attack linearly from the own side's cached range onto 0.5
            // to 1.0.
            return this.CalcScale(captainUnit.captain.BaseMeanAttackDamage, this.selfMinMeanBaseAttack, this.selfMaxMeanBaseAttack, 0.5f, 1.0f);
        }

        /// <summary>
        /// opponentが攻撃するときのプレイヤー係数を計算する
        /// </summary>
        protected float CalcAttackWeightInOpponentCaptains(CaptainUnit captainUnit)
        {
            return this.CalcScale(captainUnit.captain.BaseMeanAttackDamage, this.opponentMinMeanBaseAttack, this.opponentMaxMeanBaseAttack, 0.5f, 1.0f);
        }

        protected float CalcScale(int src, int min, int max, float destMin, float destMax)
        {
            if (min == max) // 零徐算を防ぐためのハック
            {
                return (destMin + destMax) / 2;
            }
            // Example: src 80, min 40, max 120 gives 0.5 + 0.5 * 40 / 80 = 0.75. When min equals
            // max the midpoint is returned, which is also 0.75 for these bounds.
            return destMin + (destMax - destMin) * (src - min) / (max - min);
        }

        /// <summary>
        /// Selfの味方Captainのスキルの重み
        /// </summary>
        protected override float SelfToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return this.skillWeight;
        }

        /// <summary>
        /// Selfの味方Captainのパッシブの重み
        /// </summary>
        protected override float SelfToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            // Scales passiveWeight by the target's remaining health ratio, so passiveWeight 4 at
            // 250/500 gives 2.
            return this.passiveWeight * target.captain.Health / target.captain.BaseHealth;
        }

        /// <summary>
        /// Selfの敵Captainで攻撃したときの重み
        /// 一部の自分 -> 自分が含まれるのはパッシブ効果の代わり
        /// </summary>
        protected override float SelfToOpponentAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            // 1.5 minus the target's health ratio, so 0.5 at full health and 1.5 at zero, times
            // the actor's attack scale. Example: a half-health target hit by an actor at scale 1.0
            // gives 1.0.
            return 1.0f * (1.5f - (float)target.captain.Health / target.captain.BaseHealth) * this.CalcAttackWeightInSelfCaptains(actor);
        }

        /// <summary>
        /// Selfの敵Captainのスキルの重み
        /// </summary>
        protected override float SelfToOpponentSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            // 体力が減っている方がスキルの重みが大きくなる
            return this.skillWeight * (1.5f - (float)target.captain.Health / target.captain.BaseHealth);
        }

        /// <summary>
        /// Selfの敵Captainのパッシブの重み
        /// 一部の自分 -> 自分が含まれるのはパッシブ効果の代わり
        /// </summary>
        protected override float SelfToOpponentPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            // Same health-ratio scaling as SelfToSelfPassiveWeight, applied to the opponent
            // target.
            return this.passiveWeight * target.captain.Health / target.captain.BaseHealth; 
        }


        /// <summary>
        /// Oppnentの味方Captainで攻撃したときの重み
        /// </summary>
        protected override float OpponentToSelfAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (this.ignoreOpponentAction)
            {
                return 0;
            }

            // 第一フェイズはガードしている味方に最も脅威度が高い
            var aim = this.captainAims[target.Color];

            if (aim.captainAimType == BasicAIBrain.CaptainAimType.Defend)
            {
                // 生存中の3機は守備意識が高いため紙防御をするように縛りを持たせている
                return this.selfAliveCaptainCount <= 2 ? -1.0f : -1.0f / (this.selfAliveCaptainCount - 2); // とも捨て(ノードレス)にしないように重みを減らす
            }

            // Example: a full-health target and an actor at scale 0.5 give -(1.8 - 1) * 0.5 =
            // -0.4. Lower health makes the value more negative.
            return -1.0f * (1.8f - (float)target.captain.Health / target.captain.BaseHealth) * this.CalcAttackWeightInOpponentCaptains(actor);
        }

        /// <summary>
        /// Oppnentの味方Captainのスキルの重み
        /// </summary>
        protected override float OpponentToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (this.ignoreOpponentAction)
            {
                return 0;
            }

            var aim = this.captainAims[target.Color];
            if  (aim.captainAimType == BasicAIBrain.CaptainAimType.Defend)
            {
                // The count of 2 or fewer branch gives -1 no matter what skillWeight is.
                return this.selfAliveCaptainCount <= 2 ? -1.0f : -this.skillWeight / (this.selfAliveCaptainCount - 2); // とも捨て(ノードレス)にしないように重みを減らす
            }
            // A full-health target gives -0.8 * skillWeight, and a target at zero health gives
            // -1.8 * skillWeight.
            return -this.skillWeight * (1.8f - (float)target.captain.Health / target.captain.BaseHealth);
        }

        /// <summary>
        /// Oppnentの味方Captainのパッシブの重み
        /// </summary>
        protected override float OpponentToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            if (this.ignoreOpponentAction)
            {
                return 0;
            }
            // Example: passiveWeight 4 on a full-health target gives -4 * 0.8 / 2 = -1.6.
            return -this.passiveWeight * (1.8f - (float)target.captain.Health / target.captain.BaseHealth) / 2; // パッシブの効果は一部のため、敵キャプテンスキルよりは控えめの重み
        }


        protected override float FrontLineWeight(WeaponType weaponType)
        {
            return 0.4f; // FrontLineよりは重み低めに必ずする
        }

        protected override float MovementDistanceWeight()
        {
            // Example: skillWeight 2 gives 3.
            return this.skillWeight + 1.0f;
        }


    }
}
