namespace Belretec.PresentBox
{
    /// <summary>
    /// Present box category tab.
    /// </summary>
    public enum SelectingPresentBoxCategory
    {
        All,
        Captain,
        Island,
        Item,
        GemGold
    }
}
