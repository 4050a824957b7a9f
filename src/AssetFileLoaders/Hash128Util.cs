using UnityEngine;

namespace AssetFileLoaders
{
    /// <summary>
    /// A bundle's hash is kept as four uints; as text it is 32 lowercase hex digits.
    /// </summary>
    public static class Hash128Util
    {
        public static Hash128 UintArrayToHash128(uint[] values)
        {
            return new Hash128(values[0], values[1], values[2], values[3]);
        }

        public static string ToMd5String(this Hash128 hash)
        {
            return hash.ToString();
        }
    }
}
