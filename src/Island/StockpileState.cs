namespace Belretec.Island
{
    /// <summary>
    /// The balloon above a producing tile: hidden, showing its stock, just picked, or going away.
    /// </summary>
    public enum StockpileState
    {
        Hidden,
        Showing,
        Picked,
        Destroying,
    }
}
