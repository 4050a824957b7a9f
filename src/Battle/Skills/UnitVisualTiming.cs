namespace Belretec.Battle.Skills
{
    /// <summary>
    /// How the per-unit animations of a skill visual are played. Normal and Parallel are other
    /// names for Simultaneous: every unit at once.
    /// </summary>
    public enum UnitVisualTiming
    {
        Simultaneous,
        OneAtATime,
        Staggered,
        Normal = Simultaneous,
        Parallel = Simultaneous,
    }
}
