namespace Belretec.Battle.LogicalClone
{
    /// <summary>
    /// An object that copies a source of its own type into itself for the logical clone. The copy
    /// registers the source with cm, and may still point at source objects until
    /// UpdateLogicalCloneReferences runs.
    /// </summary>
    public interface ILogicalCloneInitable<T> : ILogicalCloneInitableGeneric
    {
        void LogicalCloneInit(T source, LogicalCloneManager cm);
    }

    /// <summary>
    /// Called by LogicalCloneManager.UpdateAllReferences once every clone exists, so that the
    /// clone swaps its source references for clone references.
    /// </summary>
    public interface ILogicalCloneInitableGeneric
    {
        void UpdateLogicalCloneReferences(LogicalCloneManager cm);
    }
}
