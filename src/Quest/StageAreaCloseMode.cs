namespace Belretec.Quest
{
    /// <summary>
    /// How a closed area is drawn: grayed with the lock icon, or with its name hidden.
    /// </summary>
    public enum StageAreaCloseMode
    {
        Lock,
        StageName
    }
}
