namespace Belretec.User
{
    /// <summary>
    /// What a league plate gem does next: None, the default, plays nothing.
    /// </summary>
    public enum LeaguePlateGemState
    {
        None,
        Add,
        Remove,
    }
}
