/*
 * Merges several marker effects into one. Init passes its owner, caster and turn count on to each
 * inner marker. FindTargetsFor gathers, into one set, the targets that each inner marker selects
 * for the same subject.
 */
using System.Collections.Generic;
using Belretec.Battle.Skills;
using Belretec.Common.Collections;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// One effect made of several markers: it is set up like each of them and targets all their
    /// targets together.
    /// </summary>
    public abstract class CombinedMarkerStatusEffect<TSubject> : MarkerStatusEffect<TSubject>
        where TSubject : class, IHasStatusEffects<TSubject>
    {
        protected abstract List<MarkerStatusEffect<TSubject>> MarkerStatusEffects { get; }

        public override void Init(Player owner, ISkillCaster caster, int time)
        {
            base.Init(owner, caster, time);
            foreach (var markerStatusEffect in MarkerStatusEffects)
                markerStatusEffect.Init(owner, caster, time);
        }

        public override LinkedHashSet<IIsStatusEffectTarget> FindTargetsFor(TSubject subject)
        {
            var ret = new LinkedHashSet<IIsStatusEffectTarget>();
            foreach (var markerStatusEffect in MarkerStatusEffects)
            {
                // Each inner marker is asked about the subject passed in here, not about its own
                // Subject, so the inner markers need not be attached to anything.
                foreach (var target in markerStatusEffect.FindTargetsFor(subject))
                    ret.Add(target);
            }
            return ret;
        }
    }
}
