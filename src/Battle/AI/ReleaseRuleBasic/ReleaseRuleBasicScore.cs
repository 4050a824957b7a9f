/*
 * Builds two absolute-coordinate score boards used for own captain placement. FrontRowScore marks,
 * per column, a target row at a fixed offset from the owner's front and fades the score with
 * distance from it. PushPowerScore collects the squares AttackShapeScore gives for each opponent
 * soldier's square and for each killable opponent captain's square, then normalizes them. Both
 * rebuild their dictionaries in UpdateReference and return the same dictionary whatever target is
 * passed.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Battle.AI.ReleaseRuleBasic
{
    public class FrontRowScore : CellScore
    {
        protected int targetRow;
        protected float attenuation;

        private Dictionary<Square.SquareLoc, float> scores = new Dictionary<Square.SquareLoc, float>();

        public FrontRowScore(int targetRow, float attenuation)
        {
            this.targetRow = targetRow;
            this.attenuation = attenuation;
        }

        protected override CoordinateType Coordinate { get { return CoordinateType.Absolute; } }
        public override PivotType Pivot { get { return PivotType.All; } }

        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target)
        {
            return scores;
        }

        public override void UpdateReference(BasicAIBrain brain)
        {
            base.UpdateReference(brain);
            // Clearing first keeps the Add calls in AddScore from colliding with keys from an
            // earlier update.
            scores.Clear();
            for (int i = 0; i < brain.Field.Width; i++)
            {
                int targetY;
                if (brain.Owner.IsLeft)
                {
                    // The offset is applied in opposite directions for the two sides.
                    targetY = brain.Field.ColFront(i, brain.Owner) - targetRow;
                }
                else
                {
                    targetY = brain.Field.ColFront(i, brain.Owner) + targetRow;
                }
                AddScore(i, targetY);
            }
        }

        /// <summary>
        /// Scores 1 at targetY and multiplies by attenuation for each row away, up to four rows
        /// each way. Example with attenuation 0.5: 1, 0.5, 0.25, 0.125, 0.0625. The target row is
        /// kept only within 0 to 7. Rows at targetY + y are kept when below 8, and rows at targetY
        /// - y when not negative.
        /// </summary>
        private void AddScore(int x, int targetY)
        {
            var s = 1.0f;
            if (targetY >= 0 && targetY < 8)
            {
                scores.Add(new Square.SquareLoc(x, targetY), s);
            }
            for (int y = 1; y < 5; y++)
            {
                s *= attenuation;
                if (targetY + y < 8)
                {
                    scores.Add(new Square.SquareLoc(x, targetY + y), s);
                }
                if (targetY - y >= 0)
                {
                    scores.Add(new Square.SquareLoc(x, targetY - y), s);
                }
            }
        }
    }

    public class PushPowerScore : CellScore
    {
        private Captain captain;
        private WeaponType weaponType;
        private AttackShapeScore attackShapeScore;
        private float killCaptainWeight;
        private float killableHealthPerAttack;

        private Dictionary<Square.SquareLoc, float> scores = new Dictionary<Square.SquareLoc, float>();

        public PushPowerScore(BasicAIBrain brain, Captain captain, float killCaptainWeight, float killableHealthPerAttack)
        {
            this.captain = captain;
            this.weaponType = captain.Unit.weapon.GetWeaponType();
            this.killCaptainWeight = killCaptainWeight;
            this.killableHealthPerAttack = killableHealthPerAttack;
            this.attackShapeScore = new AttackShapeScore(captain.Unit.weapon, brain, brain.Owner);
        }

        protected override CoordinateType Coordinate { get { return CoordinateType.Absolute; } }
        public override PivotType Pivot { get { return PivotType.Self; } }

        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target)
        {
            return scores;
        }

        public override void UpdateReference(BasicAIBrain brain)
        {
            // Bow captains leave the dictionary empty.
            if (weaponType == WeaponType.Bow)
            {
                return;
            }

            scores.Clear();

            foreach (var soldier in brain.OpponentSoldiersEnumerable)
            {
                var targets = attackShapeScore.GetScores(soldier.Square.location).Keys;
                // Each opponent soldier adds weight 1 to the squares its attack shape gives.
                AddScoreToDictionary(scores, targets, 1);
            }

            foreach (var opponent in brain.OpponentAliveCaptainUnitsEnumerable)
            {
                AddScoreKillCaptain(brain, opponent.captain);
            }
            
            NormalizeScores(scores, 1);
        }

        private void AddScoreKillCaptain(BasicAIBrain brain, Captain target)
        {
            if (!MightKillCaptain(target))
            {
                return;
            }

            // size sums, over all columns, 3 minus the front index for a left owner, or the front
            // index minus 4 otherwise. The bonus is killCaptainWeight × size / 24; for example,
            // size 12 with weight 2 gives 1.
            var size = 0;
            for (int x = 0; x < brain.Field.Width; x++)
            {
                if (brain.Owner.IsLeft)
                {
                    size += 3 - brain.Field.ColFront(x, brain.Owner);
                }
                else
                {
                    size += brain.Field.ColFront(x, brain.Owner) - 4;
                }
            }

            var targets = attackShapeScore.GetScores(target.Square.location).Keys;
            var score = killCaptainWeight * size / 24f;
            AddScoreToDictionary(scores, targets, score);
        }

        private bool MightKillCaptain(Captain targetCaptain)
        {
            // Example: mean damage 10 and killableHealthPerAttack 2 treat captains below 20 health
            // as killable.
            return targetCaptain.Health < this.captain.BaseMeanAttackDamage * killableHealthPerAttack;
        }
    }
}
