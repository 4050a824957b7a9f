namespace Belretec.Mission
{
    /// <summary>
    /// Values of MissionData.missionFrequencyType: when a mission's progress is reset. Normal
    /// missions are never reset, so they can be achieved once.
    /// </summary>
    public static class MissionFrequencyTypeNumber
    {
        public const int Daily = 0;
        public const int Weekly = 1;
        public const int Monthly = 2;
        public const int Normal = 3;
    }
}
