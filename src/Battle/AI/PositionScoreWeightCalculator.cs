/*
 * Base class that hands the position-scoring weights to a
 * BasicCaptainPositionSelector.PositionScoreWeight model as delegates. It supplies fixed default
 * values that subclasses override. Recalculate is a hook for subclasses to refresh cached state
 * before scoring and does nothing here. Init binds the virtual methods, so calls through the model
 * reach the most derived overrides and read the state those overrides hold at call time.
 */
using Belretec.Common.Enum;
using System.Collections.Generic;

using WeaponType = Belretec.Common.Enum.WeaponType;

namespace Belretec.Battle.AI
{
    public class PositionScoreWeightCalculator
    {
        /// <summary>
        /// 計算してほしい値をimplementする
        /// </summary>
        public virtual void Recalculate(BasicAIBrain brain, Dictionary<Common.Enum.UnitColor, BasicAIBrain.CaptainAim> captainAims)
        {
        }

        /// <summary>
        /// Binds method groups on this instance rather than values. The model therefore gets fresh
        /// results on each call, including after a later Recalculate, with no need to call Init
        /// again.
        /// </summary>
        public void Init(BasicCaptainPositionSelector.PositionScoreWeight model)
        {
            model.SelfToSelfSkillWeight = this.SelfToSelfSkillWeight;
            model.SelfToSelfPassiveWeight = this.SelfToSelfPassiveWeight;
            model.SelfToOpponentAttackWeight = this.SelfToOpponentAttackWeight;
            model.SelfToOpponentSkillWeight = this.SelfToOpponentSkillWeight;
            model.SelfToOpponentPassiveWeight = this.SelfToOpponentPassiveWeight;
            model.OpponentToSelfAttackWeight = this.OpponentToSelfAttackWeight;
            model.OpponentToSelfSkillWeight = this.OpponentToSelfSkillWeight;
            model.OpponentToSelfPassiveWeight = this.OpponentToSelfPassiveWeight;

            model.FrontLineWeight = this.FrontLineWeight;
            model.MovementDistanceWeight = this.MovementDistanceWeight;
        }

        /// <summary>
        /// Selfの味方Captainのスキルの重み
        /// </summary>
        protected virtual float SelfToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            // The defaults ignore actor and target and return constants.
            return 8.0f;
        }

        /// <summary>
        /// Selfの味方Captainのパッシブの重み
        /// </summary>
        protected virtual float SelfToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5.0f;
        }

        /// <summary>
        /// Selfの敵Captainで攻撃したときの重み
        /// 一部の自分 -> 自分が含まれるのはパッシブ効果の代わり
        /// </summary>
        protected virtual float SelfToOpponentAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 8.0f;
        }

        /// <summary>
        /// Selfの敵Captainのスキルの重み
        /// </summary>
        protected virtual float SelfToOpponentSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            // 正値
            return 15.0f;
        }

        /// <summary>
        /// Selfの敵Captainのパッシブの重み
        /// 一部の自分 -> 自分が含まれるのはパッシブ効果の代わり
        /// </summary>
        protected virtual float SelfToOpponentPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5.0f; 
        }


        /// <summary>
        /// Oppnentの味方Captainで攻撃したときの重み
        /// </summary>
        protected virtual float OpponentToSelfAttackWeight(CaptainUnit actor, CaptainUnit target)
        {
            // The opponent-to-self defaults are positive, unlike
            // BasicPositionScoreWeightCalculator, which returns negative values for these.
            return 3f;
        }

        /// <summary>
        /// Oppnentの味方Captainのスキルの重み
        /// </summary>
        protected virtual float OpponentToSelfSkillWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 5;
        }

        /// <summary>
        /// Oppnentの味方Captainのパッシブの重み
        /// </summary>
        protected virtual float OpponentToSelfPassiveWeight(CaptainUnit actor, CaptainUnit target)
        {
            return 3;
        }


        protected virtual float FrontLineWeight(WeaponType weaponType)
        {
            // The weapon type is not used here.
            return 20f;
        }

        protected virtual float MovementDistanceWeight()
        {
            return 30f;
        }
    }
}
