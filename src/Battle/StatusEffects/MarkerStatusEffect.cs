using Belretec.Common.Collections;

namespace Belretec.Battle.StatusEffects
{
    /// <summary>
    /// A status effect that only marks its targets; what it does is read from the targets'
    /// AffectedByStatusEffects (damage, healing, health changes).
    /// </summary>
    public abstract class MarkerStatusEffect<TSubject> : StatusEffect<TSubject>
        where TSubject : class, IHasStatusEffects<TSubject>
    {
        public override LinkedHashSet<IIsStatusEffectTarget> FindTargets()
        {
            return FindTargetsFor(Subject);
        }

        public abstract LinkedHashSet<IIsStatusEffectTarget> FindTargetsFor(TSubject subject);
    }

    /// <summary>
    /// A marker whose targets are of type TTarget.
    /// </summary>
    public class MarkerStatusEffect<TSubject, TTarget> : MarkerStatusEffect<TSubject>
        where TSubject : class, IHasStatusEffects<TSubject>
        where TTarget : class, IIsStatusEffectTarget
    {
        public override LinkedHashSet<IIsStatusEffectTarget> FindTargetsFor(TSubject subject)
        {
            return MarkTargets<TTarget>(subject);
        }
    }

    /// <summary>
    /// A marker on units, attached to a unit.
    /// </summary>
    public class UnitMarkerStatusEffect : MarkerStatusEffect<Unit, Unit>
    {
    }
}
