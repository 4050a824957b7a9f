/*
 * Base for passives that react to a captain's death. TriggerAll first updates and checks the
 * game-over state and fires nothing if the game has ended. Otherwise it asks the passive of each
 * captain that is neither dead nor dying to Trigger with the dead captain, and queues the results
 * to play in sequence. A skill fires only when its subclass's Condition holds, and it unleashes
 * with the caster's passive-skill voice and its pre-skill start.
 */
using UnityEngine;

using Belretec.Battle;
using Belretec.Battle.Skills;
using AnimationBlockLibrary;

using Belretec.Common.Enum;

namespace Belretec.Battle
{
    public abstract class OnCaptainDeathTriggeredPassiveSkill : TriggeredPassiveSkill
    {

        public static AnimationBlock TriggerAll(Singletons singletons, Captain deadCaptain)
        {
            // The game-over check runs before any passive, so a death that ends the battle
            // triggers no revenge or heal.
            if (singletons.mainLoop.UpdateAndCheckGameOver())
                return AnimationBlock.EmptyAnimation;

            var response = new SequentialAnimationCollection();
            foreach (var captain in singletons.players.AllCaptains)
            {
                if (captain.IsDead || captain.IsDying)
                    continue;

                var skill = captain.passiveSkill as OnCaptainDeathTriggeredPassiveSkill;
                if (skill != null)
                {
                    // An empty animation is added when the condition fails, keeping one entry per
                    // qualifying captain.
                    response.Add(skill.Trigger(deadCaptain));
                }
            }
            return response;
        }


        public abstract bool Condition(Captain deadCaptain);

        public AnimationBlock Trigger(Captain deadCaptain)
        {
            if (Condition(deadCaptain))
                return TriggerSkill();
            else
                return AnimationBlock.EmptyAnimation;
        }

        /// <summary>
        /// Unlike damage-triggered passives, these play the battle passive-skill voice.
        /// </summary>
        protected override Skill.SkillUnleashPassivePackage SkillUnleashPackage()
        {
            var package = new Skill.SkillUnleashPassivePackage();
            package.voice = Caster.Unit.PlayVoice(Situation.BattlePassiveSkill, true);
            package.preSkillStart = Caster.PreSkillStart(false);
            return package;
        }
    }
}
