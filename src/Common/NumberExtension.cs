namespace Belretec.Common
{
    /// <summary>
    /// Numbers as the UI shows them.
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
    }
}
