/*
 * Death-triggered passive that fires when an ally of the caster dies. It then requires that no
 * ally is still dying and that exactly remainingCaptainsEquals allies, the caster included, are
 * alive.
 */
using Belretec.Battle.Skills;
using UnityEngine;

using Belretec.Battle;
using Belretec.Common.Enum;

namespace Belretec.Battle
{
    public class EmergencyHeal : OnCaptainDeathTriggeredPassiveSkill
    {
        public int remainingCaptainsEquals = 3;

        public override bool Condition(Captain deadCaptain)
        {
            if (deadCaptain.Owner != Caster.Owner)
                return false;

            // Any ally still dying blocks the trigger. For example, five allies with one dead and
            // one dying give captainsDying 1 and return false, even though three allies remain.
            int captainsDying = 0;
            int captainsRemain = 0;
            foreach (var captain in Caster.Owner.camp.GetAllCaptains())
            {
                if (!captain.IsDead && !captain.IsDying)
                    captainsRemain++;
                if (captain.IsDying)
                    captainsDying++;
            }

            if (captainsDying == 0 && captainsRemain == remainingCaptainsEquals)
                return true;

            return false;
        }
    }
}
