namespace Belretec.Common.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// The length in bytes as Shift_JIS counts it: ASCII and half-width katakana are one
        /// byte, every other character two.
        /// </summary>
        public static int LenB(string str)
        {
            if (str == null)
            {
                return 0;
            }
            var length = 0;
            foreach (var c in str)
            {
                length += (c <= '\u007e' || (c >= '\uff61' && c <= '\uff9f')) ? 1 : 2;
            }
            return length;
        }
    }
}
