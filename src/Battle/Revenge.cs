/*
 * Death-triggered passive whose condition holds whenever a captain of the caster's owner dies;
 * TriggerAll already skips casters that are dead or dying.
 */
using Belretec.Battle.Skills;
using UnityEngine;

namespace Belretec.Battle
{
    public class Revenge : OnCaptainDeathTriggeredPassiveSkill
    {
        public override bool Condition(Captain deadCaptain)
        {
            if (deadCaptain.Owner == Caster.Owner)
                return true;
            return false;
        }
    }
}
