/*
 * Runs the before-battle passives of the alive captains and sorts each skill's animation into a
 * health-up, attack-up or other bucket by its passiveSkillType. It then recomputes the max health
 * of every captain, alive or not, and applies it to the raw health at once. The matching
 * visible-health and divider update is deferred into a parallel animation. The caller gets one
 * response object and decides the order in which to play its buckets and after-animations. The
 * logical health is already in place before any of them plays.
 */
using System.Collections.Generic;
using UnityEngine;

using Belretec.Battle;
using Belretec.Battle.Skills;
using AnimationBlockLibrary;

namespace Belretec.Battle
{
    public class BeforeBattleTriggeredPassiveSkill : TriggeredPassiveSkill
    {
        public enum BeforeBattleTriggeredPassiveSkillType
        {
            Other,
            HealthUp,
            AttackUp
        }
        /// <summary>
        /// Picks which dictionary of the response receives this skill's animation; Other is also
        /// the fallback for any value that is neither HealthUp nor AttackUp.
        /// </summary>
        public BeforeBattleTriggeredPassiveSkillType passiveSkillType;

        /// <summary>
        /// The buckets are keyed by skill instance, so Dictionary.Add would throw if the same
        /// instance were reached twice.
        /// </summary>
        public class BeforeBattleTriggeredPassiveSkillResponse
        {
            public Dictionary<PassiveSkill, AnimationBlock> healthUpAnims = new Dictionary<PassiveSkill, AnimationBlock>();
            public AnimationCollection afterHealthUpAnim = new ParallelAnimationCollection();
            public Dictionary<PassiveSkill, AnimationBlock> attackUpAnims = new Dictionary<PassiveSkill, AnimationBlock>();
            public AnimationCollection afterAttackUpAnim = new ParallelAnimationCollection();
            public Dictionary<PassiveSkill, AnimationBlock> otherAnims = new Dictionary<PassiveSkill, AnimationBlock>();
            public AnimationCollection afterOtherAnim = new ParallelAnimationCollection();
        }

        public static BeforeBattleTriggeredPassiveSkillResponse TriggerAll(Singletons singletons)
        {
            var response = new BeforeBattleTriggeredPassiveSkillResponse();
            // Only alive captains, in the list's self-first order; a captain whose passive is
            // another kind gives a null cast and is skipped.
            foreach (var captain in singletons.players.AllAliveCaptainsSelfFirst)
            {
                var skill = captain.passiveSkill as BeforeBattleTriggeredPassiveSkill;
                if (skill != null)
                {
                    var anim = skill.Trigger();
                    if (skill.passiveSkillType == BeforeBattleTriggeredPassiveSkillType.HealthUp)
                        response.healthUpAnims.Add(skill, anim);
                    else if (skill.passiveSkillType == BeforeBattleTriggeredPassiveSkillType.AttackUp)
                        response.attackUpAnims.Add(skill, anim);
                    else
                        response.otherAnims.Add(skill, anim);
                }
            }

            // This pass uses AllCaptains rather than the alive list, so every captain's health is
            // reset to its recalculated maximum after the buffs above have run.
            foreach (var listing in singletons.players.AllCaptains)
            {
                // captain and health are captured by the lambda below, so each queued animation
                // applies the values of its own iteration.
                var captain = listing;
                var health = captain.CalculateMaxHealth();

                // Logic sees the new value at once and the bar only when the animation plays. For
                // example, a buff raising max health to 1200 makes Health 1200 immediately, while
                // the visible 1200 and its dividers wait for afterHealthUpAnim.
                captain.UpdateHealthRaw(health);
                response.afterHealthUpAnim.Add(new AnimationBlockLibrary.SingleAnimation(() => {
                    captain.UpdateVisibleHealthRaw(health);
                    captain.InitHealthDividers(health);
                }));
                
            }


            return response;
        }

        public AnimationBlock Trigger()
        {
            return TriggerSkill();
        }

        /// <summary>
        /// Before-battle activations are kept out of the battle analyzer's records.
        /// </summary>
        protected override bool RegisterWithAnalyzer
        {
            get
            {
                return false;
            }
        }
    }
}
