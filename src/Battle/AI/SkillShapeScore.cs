/*
 * Describes the squares a captain's skill covers from a target square, in absolute coordinates,
 * for position scoring. SetSkill records the skill and whether its caster belongs to the brain's
 * owner. It also stores the caster color, a pivot derived from the skill's friend/foe targeting,
 * and whether the skill covers all squares. UpdateReference refreshes the skill from the caster's
 * alive unit by color and leaves it as it is when that color is not alive. Scores gives each
 * covered square 1.0, or returns an empty map when no skill is set, the skill covers all squares,
 * or the target is not a normal square.
 */
using System.Collections.Generic;
using Belretec.Battle.Skills;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class SkillShapeScore : CellScore
    {
        protected PivotType pivot;
        protected bool isSelfCaptain;
        protected UnitColor casterColor;
        protected Skill skill;
        /// <summary>
        /// When true, Scores returns an empty map whatever the target square.
        /// </summary>
        protected bool canHitFromAnywhere = false;

        public SkillShapeScore(Skill skill, BasicAIBrain brain)
        {
            this.SetSkill(skill, brain);
        }
        /// <summary>
        /// Leaves skill null, so Scores returns an empty map until SetSkill is called with a skill.
        /// </summary>
        public SkillShapeScore()
        {
        }

        protected override CoordinateType Coordinate
        {
            get
            {
                return CoordinateType.Absolute;
            }
        }

        public override PivotType Pivot
        {
            get
            {
                return this.pivot;
            }
        }

        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target)
        {
            var scores = new Dictionary<Square.SquareLoc, float>();

            if (this.skill == null)
            {
                return scores;
            }

            if (this.canHitFromAnywhere)
            {
                return scores;
            }

            Square square = this.skill.Field.GetNormalSquare(target);
            if (square == null)
            {
                return scores;
            }

            // Own captains use the inverse shape anchored on the target square; opponent captains
            // use the raw shape, which takes no square here.
            List<Square> shape =
                this.isSelfCaptain
                ? this.skill.GetShapeInverse(square)
                : this.skill.GetShapeRaw();

            this.AddScoreToDictionary(scores, shape, 1.0f);
            return scores;
        }

        public void SetSkill(Skill skill, BasicAIBrain brain)
        {
            // A null skill leaves every field unchanged, including any values from an earlier
            // SetSkill.
            if (skill == null)
            {
                return;
            }

            this.isSelfCaptain = skill.Caster.Owner == brain.Owner;
            this.casterColor = skill.Caster.Color;
            this.skill = skill;

            var friendOrFoe = skill.GetTargetFriendOrFoe();
            // Any friend/foe value other than All, Foe or Friend falls to Self.
            switch(friendOrFoe)
            {
                case Target.FriendOrFoe.All:
                    this.pivot = PivotType.All;
                    break;
                case Target.FriendOrFoe.Foe:
                    this.pivot = PivotType.Foe;
                    break;
                case Target.FriendOrFoe.Friend:
                    this.pivot = PivotType.Friend;
                    break;
                default:
                    this.pivot = PivotType.Self;
                    break;
            }

            this.canHitFromAnywhere = GetCanHitFromAnywhere(skill);
        }

        public override void UpdateReference(BasicAIBrain brain)
        {
            base.UpdateReference(brain);

            if (this.skill == null)
            {
                return;
            }

            CaptainUnit captainUnit;
            if (this.isSelfCaptain)
            {
                // When the color is absent, TryGetValue leaves captainUnit null, and the check
                // below handles that case.
                brain.SelfAliveCaptainUnitPerColor.TryGetValue(this.casterColor, out captainUnit);
            }
            else
            {
                brain.OpponentAliveCaptainUnitPerColor.TryGetValue(this.casterColor, out captainUnit);
            }

            // 死んでた
            if (captainUnit == null)
            {
                return;
            }

            this.UpdateSkill(captainUnit);
        }

        /// <summary>
        /// Only the skill is replaced; pivot, isSelfCaptain and canHitFromAnywhere keep the values
        /// set by SetSkill.
        /// </summary>
        protected virtual void UpdateSkill(CaptainUnit captainUnit)
        {
            this.skill = captainUnit.captain.skill;
        }

        /// <summary>
        /// アタッチされてるかで判定しているので、敵色味方色関係なく効くとTrueを返しているバグみたいな判定です
        /// 敵色味方色関係なく効く場合のみ使用しているのでバグに気づいた場合は一旦リバートするかリファクタリングしなければならない
        /// </summary>
        private bool GetCanHitFromAnywhere(Skill skill)
        {
            return skill.gameObject.GetComponent<AllSquaresShape>() != null; 
        }

    }
}
