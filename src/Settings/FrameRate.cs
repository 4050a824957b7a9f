namespace Belretec.Settings
{
    /// <summary>
    /// The frame rate setting, stored as an int in LocalSetting; BattleOnly60 is the default.
    /// </summary>
    public enum FrameRate
    {
        Always30 = 0,
        BattleOnly60 = 1,
        Always60 = 2,
    }
}
