namespace Belretec.Quest
{
    /// <summary>
    /// How a stage area that is not yet open is shown: Normal shows it closed, StageName shows only
    /// its name and plays no opening animation.
    /// </summary>
    public enum StageAreaCloseMode
    {
        Normal,
        StageName,
    }
}
