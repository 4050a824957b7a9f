/*
 * Fires its skill the first time the caster itself is damaged while below a percentage of its max
 * health. The active flag then blocks every later trigger, and LogicalCloneInit copies that flag
 * so a clone keeps the same one-shot state.
 */
using Belretec.Battle.Skills;
using UnityEngine;

using AnimationBlockLibrary;

using Belretec.Common.Enum;

using Belretec.Battle.LogicalClone;

namespace Belretec.Battle
{
    public class Berserk : OnCaptainDamagedTriggeredPassiveSkill
    {
        public int healthPercentForTrigger;

        private bool active;

        public override void Init(Captain caster)
        {
            base.Init(caster);
            active = false;
        }

        public override void LogicalCloneInit(PassiveSkill source, LogicalCloneManager cm)
        {
            base.LogicalCloneInit(source, cm);

            this.active = (source as Berserk).active;
        }

        /// <summary>
        /// The flag is set before the skill fires, so the passive stays spent whatever the skill
        /// does.
        /// </summary>
        public override AnimationBlock Trigger(Captain damagedCaptain)
        {
            if (Condition(damagedCaptain))
            {
                active = true;
                return TriggerSkill();
            }
            return AnimationBlock.EmptyAnimation;
        }

        public override bool Condition(Captain damagedCaptain)
        {
            if (damagedCaptain != Caster)
                return false;
            // Integer arithmetic; for example, max health 1000 at 30 percent gives 300, so health
            // 299 triggers and 300 does not.
            if (!active && (damagedCaptain.Health < damagedCaptain.CalculateMaxHealth() * healthPercentForTrigger / 100))
                return true;
            return false;
        }
    }
}
