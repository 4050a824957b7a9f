namespace Belretec.Quest
{
    /// <summary>
    /// Which frame a StageFaceIcon shows.
    /// </summary>
    public enum StageFaceIconType
    {
        ForStageArea,
        ForStage,
        ForBoss,

        // The stage select screen and the stage symbols name the same two frames so.
        NormalFrame = ForStage,
        BossFrame = ForBoss,
        Stage = ForStage,
        BossStage = ForBoss,
    }
}
