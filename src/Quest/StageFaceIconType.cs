namespace Belretec.Quest
{
    /// <summary>
    /// Which frame a StageFaceIcon shows.
    /// </summary>
    public enum StageFaceIconType
    {
        ForStageArea,
        ForStage,
        ForBoss
    }
}
