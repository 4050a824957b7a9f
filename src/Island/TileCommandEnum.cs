namespace Belretec.Island
{
    /// <summary>
    /// The commands of the tile command menu.
    /// </summary>
    public enum TileCommandEnum
    {
        Information,
        Lock,
        Move,
        Upgrade,
        Withdrawal,
        Sell,
    }
}
