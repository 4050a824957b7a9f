/*
 * Damages a captain's unit by a percentage of the captain's maximum health; any other unit is
 * still attacked, but for zero damage.
 */
using UnityEngine;

using Belretec.Battle.StatusEffects;

namespace Belretec.Battle.Skills
{
    public class DamageOneUnitPercent : OneUnitDamageLogic, ISetPercent
    {
        public int damagePercent;

        public void SetPercent(int p)
        {
            damagePercent = p;
        }

        public override Unit.AttackedResponse Logic(Unit u)
        {
            if (u.IsCaptainUnit)
            {
                var capUnit = u.AsCaptainUnit;
                var captain = capUnit.captain;

                // Integer division truncates: max health 250 at 15% gives 3750 / 100 = 37.
                var damage = (captain.CalculateMaxHealth() * damagePercent) / 100;
                var attacked = capUnit.Attacked(damage, null, true); 
                return attacked;
            }
            else
            {
                return u.Attacked(0, null, true);
            }
        }
    }
}
