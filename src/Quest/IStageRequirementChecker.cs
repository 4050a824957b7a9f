namespace Belretec.Quest
{
    /// <summary>
    /// A stage, group, area or map whose opening depends on cleared stages; see
    /// StageRequirementExtensions.IsOpened.
    /// </summary>
    public interface IStageRequirementChecker
    {
    }
}
