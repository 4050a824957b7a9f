namespace Belretec.PresentBox
{
    /// <summary>
    /// Present box group tab: gifts not yet received, or the received history.
    /// </summary>
    public enum SelectingPresentBoxGroup
    {
        BeforeReceive,
        Received
    }
}
