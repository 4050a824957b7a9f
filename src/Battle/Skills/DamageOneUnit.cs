/*
 * Deals a fixed damage amount, set through SetDirect, to one unit and returns the attack result.
 */
using Belretec.Battle.StatusEffects;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class DamageOneUnit : OneUnitDamageLogic, ISetDirect
    {
        public int damage;

        public void SetDirect(int d)
        {
            damage = d;
        }

        public override Unit.AttackedResponse Logic(Unit u)
        {
            var damageAmount = damage;
            var attacked = u.Attacked(damageAmount, null, false);
            return attacked;
        }
    }
}
