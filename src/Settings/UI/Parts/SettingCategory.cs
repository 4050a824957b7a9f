namespace Belretec.Settings.UI.Parts
{
    /// <summary>
    /// The tabs of the settings popup; each SettingCategoryButton shows the panel of one.
    /// </summary>
    public enum SettingCategory
    {
        Sound,
        Notification,
        Other,
    }

    /// <summary>
    /// A tab registered with SettingCategoryManager; told of every category change.
    /// </summary>
    public interface ISettingCategoryButton
    {
        void OnCategoryChanged(SettingCategory selectedCategory);
    }
}
