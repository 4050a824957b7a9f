namespace Belretec.Island
{
    /// <summary>
    /// Marks of a tile node that choose what a marionette does on it.
    /// </summary>
    public enum TileNodeAttribute
    {
        L,
        ALT_RY,
        ALT_LTR,
        Chimney,
    }
}
