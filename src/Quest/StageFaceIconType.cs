namespace Belretec.Quest
{
    /// <summary>
    /// The frame a stage face icon shows: for a stage area, a stage or a boss stage.
    /// </summary>
    public enum StageFaceIconType
    {
        ForStageArea,
        ForStage,
        ForBoss,
    }
}
