/*
 * Builds a score table for one weapon's attack shape as offsets relative to a target, each offset
 * carrying a per-weapon base score. The table is filled once in the constructor and handed back
 * unchanged for every target, with the pivot set to foes.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Battle.AI
{
    public class AttackShapeScore : CellScore
    {
        private Dictionary<Square.SquareLoc, float> scoresCache;

        public AttackShapeScore(Weapon weapon, BasicAIBrain brain, Player weaponOwner)
        {
            scoresCache = new Dictionary<Square.SquareLoc, float>();
            
            // 무기의 공격 진영
            bool mirror = (brain.Singletons.players.LeftPlayer == weaponOwner) ^ (weaponOwner != brain.Owner);

            float baseScore = GetBaseScore(weapon.GetWeaponType());

            // make weapon attack shape
            ICollection<Square.SquareLoc> weaponAttackShapeSquares = weapon.GetRawShapeSquares();
            // Mirroring negates both offset components, so (1, 2) becomes (-1, -2). It happens
            // when the owner is the left player and also the brain's owner, or when the owner is
            // the right player and not the brain's owner.
            if (mirror)
            {
                HashSet<Square.SquareLoc> mirrorSquareLocs = new HashSet<Square.SquareLoc>();
                foreach (Square.SquareLoc s in weaponAttackShapeSquares)
                    mirrorSquareLocs.Add(new Square.SquareLoc(-s.x, -s.y));

                weaponAttackShapeSquares = mirrorSquareLocs;
            }
            AddScoreToDictionary(scoresCache, weaponAttackShapeSquares, baseScore);
        }

        protected override CoordinateType Coordinate => CoordinateType.Relative;

        public override PivotType Pivot => PivotType.Foe;

        protected override Dictionary<Square.SquareLoc, float> Scores(Square.SquareLoc target)
        {
            return scoresCache;
        }

        /// <summary>
        /// Sword, Spear and Bow score 1, and any other weapon type scores 0.5.
        /// </summary>
        private float GetBaseScore(WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.Sword:
                case WeaponType.Spear:
                case WeaponType.Bow:
                    return 1f;
                default:
                    return 0.5f;
            }
        }
    }
}
