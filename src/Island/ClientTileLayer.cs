namespace Belretec.Island
{
    /// <summary>
    /// Whether a displayed tile is placed on the board or lifted by the player.
    /// </summary>
    public enum ClientTileLayer
    {
        Placing,
        Lifting,
    }
}
