/*
 * Runs a serialized skill on each turn of the effect. Init readies the skill with the caster. Tick
 * calls TickEffect, which unleashes the skill before the turn count goes down. FindTargets marks
 * the targets of type TTarget for the subject.
 */
using AnimationBlockLibrary;
using Belretec.Battle.LogicalClone;
using Belretec.Battle.Skills;
using Belretec.Common.Collections;
using UnityEngine;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// Unleashes its skill once on every tick, cast by the effect's caster, for example damage
    /// or healing over time.
    /// </summary>
    public class PeriodicStatusEffect<TSubject, TTarget> : StatusEffect<TSubject, TTarget>
        where TSubject : class, IHasStatusEffects<TSubject>
        where TTarget : class, IIsStatusEffectTarget
    {
        [SerializeField]
        protected Skill periodicSkill;

        public override void Init(Player owner, ISkillCaster caster, int time)
        {
            base.Init(owner, caster, time);
            if (periodicSkill != null)
                periodicSkill.Init(caster);
        }

        protected override AnimationBlock TickEffect()
        {
            // Without a periodic skill the tick does no work of its own, but the turns still count
            // down.
            if (periodicSkill == null)
                return AnimationBlock.EmptyAnimation;
            return periodicSkill.UnleashRaw();
        }

        public override LinkedHashSet<IIsStatusEffectTarget> FindTargets()
        {
            return MarkTargets<TTarget>(Subject);
        }

        public override void LogicalCloneInit(StatusEffectGeneric source, LogicalCloneManager cm)
        {
            base.LogicalCloneInit(source, cm);
            var periodicSource = source as PeriodicStatusEffect<TSubject, TTarget>;
            // The skill's state is copied only when the clone and the source both carry a skill
            // and the source is of this same generic type; otherwise the clone's skill is left as
            // it is.
            if (periodicSkill != null && periodicSource != null && periodicSource.periodicSkill != null)
                periodicSkill.LogicalCloneInit(periodicSource.periodicSkill, cm);
        }
    }
}
