/*
 * Serializable base record with a long id; -1 means undefined and any value of zero or more is
 * valid.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class BaseStorageData
    {
        public const long UndefinedId = -1;
        public long id;

        public static bool IsValidId(long id)
        {
            return id >= 0;
        }
    }
}
