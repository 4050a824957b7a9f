namespace Belretec.Island.UI.TileCommand
{
    /// <summary>
    /// What a tile command costs; no command has a cost yet.
    /// </summary>
    public class TileCommandCosts
    {
    }
}
