namespace Belretec.Mission
{
    /// <summary>
    /// Status tab of the mission list.
    /// </summary>
    public enum SelectingMissionStatus
    {
        All,
        Challenge,
        Received
    }
}
