namespace Belretec.Common
{
    /// <summary>
    /// Numbers as the UI shows them, and ids as the storages check them.
    /// </summary>
    public static class NumberExtension
    {
        /// <summary>
        /// With thousands separators, for example 12345 becomes "12,345".
        /// </summary>
        public static string ToSeparatedNumber(this int value)
        {
            return value.ToString("#,0");
        }

        /// <summary>
        /// Same as BaseStorageData.IsValidId: zero and above are ids.
        /// </summary>
        public static bool IsValidId(this long id)
        {
            return Storage.BaseStorageData.IsValidId(id);
        }
    }
}
