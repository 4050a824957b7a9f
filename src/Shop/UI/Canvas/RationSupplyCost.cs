namespace Belretec.Shop.UI.Canvas
{
    /// <summary>
    /// Which price the ration supply popup may use: any, gems only, or items only.
    /// </summary>
    public enum RationSupplyCost
    {
        Any,
        Gem,
        Item
    }
}
