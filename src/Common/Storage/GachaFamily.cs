/*
 * Declares the gacha family row, which belongs to a category and derives a resource path from its
 * file name, and its plain storage.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class GachaFamilyData : BaseStorageData
    {
        private const string ContentPathFormat = "Summon/Entrance/{0}/{0}";
        public long gachaCategoryId;
        public string name;
        public int priority;
        public bool attention;
        public string file;

        /// <summary>
        /// The format inserts file twice, so file "abc" gives "Summon/Entrance/abc/abc".
        /// </summary>
        public string ContentPath
        {
            get { return ContentPathFormat.Fmt(file); }
        }
    }

    public class GachaFamilyStorage : BaseStorage<GachaFamilyStorage, GachaFamilyData>
    {
    }
}
