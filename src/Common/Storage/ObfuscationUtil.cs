namespace Belretec.Common.Storage
{
    /// <summary>
    /// The resource key is kept obfuscated, and nothing here undoes that: Decrypt hands the key on
    /// as it is, and the database opens its file as it is.
    /// </summary>
    public static class ObfuscationUtil
    {
        public static string Decrypt(string value)
        {
            return value;
        }
    }
}
