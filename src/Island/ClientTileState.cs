namespace Belretec.Island
{
    /// <summary>
    /// Where an owned tile is: on the island, in the warehouse, or in the sell box.
    /// </summary>
    public enum ClientTileState
    {
        Display,
        Warehouse,
        BeingSold,
    }
}
