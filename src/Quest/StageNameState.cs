namespace Belretec.Quest
{
    /// <summary>
    /// What a stage marker shows as its name: the stage group's name, or the captain's name.
    /// </summary>
    public enum StageNameState
    {
        StageGroup,
        Character
    }
}
