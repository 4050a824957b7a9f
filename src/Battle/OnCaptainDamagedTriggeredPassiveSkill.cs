/*
 * Base for passives that react to a captain taking damage. TriggerAll visits every captain, skips
 * dead or dying ones, and for each one whose passive is of this kind calls Trigger with the
 * damaged captain. The returned animations are queued to play one after another in captain order.
 * Subclasses supply Condition; the default Trigger fires the wrapped skill only when Condition
 * holds. Berserk overrides Trigger to add its own state.
 */
using UnityEngine;

using Belretec.Battle;
using Belretec.Battle.Skills;
using AnimationBlockLibrary;

namespace Belretec.Battle
{
    public abstract class OnCaptainDamagedTriggeredPassiveSkill : TriggeredPassiveSkill
    {
        public static AnimationBlock TriggerAll(Singletons singletons, Captain damagedCaptain)
        {
            var response = new SequentialAnimationCollection();
            foreach (var captain in singletons.players.AllCaptains)
            {
                if (captain.IsDead || captain.IsDying)
                    continue;

                var skill = captain.passiveSkill as OnCaptainDamagedTriggeredPassiveSkill;
                if (skill != null)
                {
                    // A skill whose condition fails still adds an empty animation, so the sequence
                    // holds one entry per qualifying captain.
                    response.Add(skill.Trigger(damagedCaptain));
                }
            }
            return response;
        }

        public abstract bool Condition(Captain damagedCaptain);

        public virtual AnimationBlock Trigger(Captain damagedCaptain)
        {
            if (Condition(damagedCaptain))
                return TriggerSkill();
            else
                return AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// Damage-triggered passives unleash with no voice but with the caster's pre-skill start
        /// animation.
        /// </summary>
        protected override Skill.SkillUnleashPassivePackage SkillUnleashPackage()
        {
            var package = new Skill.SkillUnleashPassivePackage();
            package.voice = AnimationBlock.EmptyAnimation;
            package.preSkillStart = Caster.PreSkillStart(false);
            return package;
        }
    }
}
