namespace Belretec.Island.UI.Common
{
    /// <summary>
    /// How a tile title shows the rank after the name.
    /// </summary>
    public enum TileTitleRankState
    {
        None,
        Small,
        Normal,
    }
}
