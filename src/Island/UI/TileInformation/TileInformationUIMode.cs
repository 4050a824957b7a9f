namespace Belretec.Island.UI.TileInformation
{
    /// <summary>
    /// Which actions the tile information window offers.
    /// </summary>
    public enum TileInformationUIMode
    {
        CloseOnly,
        SellOrPlace,
    }
}
