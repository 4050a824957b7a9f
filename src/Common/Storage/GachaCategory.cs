/*
 * Declares the gacha category row, a name with a sorting order, and its storage.
 */
using System;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class GachaCategoryData : BaseStorageDataWithSortingOrder
    {
        public string name;
    }

    public class GachaCategoryStorage : BaseStorageWithSortingOrder<GachaCategoryStorage, GachaCategoryData>
    {
    }
}
