namespace Belretec.Mission
{
    /// <summary>
    /// Frequency tab of the mission list: one-time missions or repeating ones.
    /// </summary>
    public enum SelectingMissionFrequency
    {
        Once,
        Periodic
    }
}
