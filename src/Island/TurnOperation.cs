namespace Belretec.Island
{
    /// <summary>
    /// Where a marionette turns while it plays a simple motion.
    /// </summary>
    public enum TurnOperation
    {
        None,
        Center,
        Player,
    }
}
