namespace Belretec.Settings.UI.Parts
{
    /// <summary>
    /// Which notification setting a NotificationButton toggles.
    /// </summary>
    public enum NotificationSettingType
    {
        Administrator,
        RationFull,
        AllTileFull,
    }
}
