/*
 * Scores squares that the owner's weapon could hit from the squares past each column's front, but
 * only in columns whose front line has not reached the target line. The map uses absolute
 * positions and pivots on the captain itself. UpdateReference rebuilds it from the brain's field;
 * until then, and always for bows, it stays empty.
 */
using System.Collections.Generic;
using Belretec.Battle.Skills;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class FrontLineScore : CellScore
    {
        private WeaponType weaponType;
        private AttackShapeScore attackShapeScore;
        private int targetFrontLine;

        private Dictionary<Square.SquareLoc, float> scores = new Dictionary<Square.SquareLoc, float>();

        public FrontLineScore(BasicAIBrain brain, Weapon weapon, int targetFrontLine)
        {
            this.targetFrontLine = targetFrontLine;
            weaponType = weapon.GetWeaponType();
            // Passing brain.Owner as the weapon owner makes the shape mirror the same way as for
            // the brain's own side.
            attackShapeScore = new AttackShapeScore(weapon, brain, brain.Owner);
        }

        protected override CoordinateType Coordinate => CoordinateType.Absolute;

        public override PivotType Pivot => PivotType.Self;

        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target)
        {
            return scores;
        }

        public override void UpdateReference(BasicAIBrain brain)
        {
            if (weaponType == WeaponType.Bow)
                return;

            scores.Clear();
            bool isLeftPlayer = brain.Owner == brain.Singletons.players.LeftPlayer;
            for (int x = 0; x < 6; x++)
            {
                int front = brain.Field.ColFront(x, brain.Owner);
                AddScore(x, front, isLeftPlayer);
            }

            // After normalising, sword maps peak at 1 and spear maps at 0.5.
            NormalizeScores(scores, BaseScore(weaponType));
        }

        private void AddScore(int x, int front, bool isLeftPlayer)
        {
            int curLine = isLeftPlayer ? front - 4 + 1 : 4 - front;
            if (curLine >= targetFrontLine)
                return;

            List<Square.SquareLoc> pivots = new List<Square.SquareLoc>();
            if (isLeftPlayer)
            {
                for (int y = 7; front < y; y--)
                    pivots.Add(new Square.SquareLoc(x, y));
            }
            else
            {
                for (int y = 0; y < front; y++)
                    pivots.Add(new Square.SquareLoc(x, y));
            }

            foreach (Square.SquareLoc p in pivots)
            {
                // Only the clipped keys matter. Every square gains 1 for each pivot whose shape
                // reaches it, so overlapping squares rank higher before normalising.
                Dictionary<Square.SquareLoc, float>.KeyCollection attackPivots = attackShapeScore.GetScores(p).Keys;

                AddScoreToDictionary(scores, attackPivots, 1f);
            }
        }

        private float BaseScore(WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.Sword:
                    return 1f;
                case WeaponType.Spear:
                    return 0.5f;
                case WeaponType.Bow:
                default:
                    return 0f;
            }
        }
    }
}
