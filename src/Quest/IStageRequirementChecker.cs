namespace Belretec.Quest
{
    /// <summary>
    /// A stage, group, area or map that opens once its required stages are cleared; see
    /// StageRequirementExtensions.IsOpened.
    /// </summary>
    public interface IStageRequirementChecker
    {
    }
}
