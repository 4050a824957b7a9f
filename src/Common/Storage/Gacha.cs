/*
 * Declares gacha rows with a sorting order, each belonging to a gacha family and an omen set, and
 * a storage that groups them by family.
 */
using System;
using System.Collections.Generic;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class GachaData : BaseStorageDataWithSortingOrder
    {
        public string name;
        public long gachaFamilyId;
        public int total;
        public int assuranceCount;
        public int treasureType;
        public int itemType;
        public int cost;
        public int limitCount;
        public long summonOmenSetId;
    }

    public class GachaStorage : BaseStorageWithSortingOrder<GachaStorage, GachaData>
    {
        public List<GachaData> GetDataByGachaFamilyId(long gachaFamilyId)
        {
            // Calls LoadAll, then FindAll returns a new list of every row with the given family
            // id; the list is empty when none match.
            LoadAll();

            return dataList.FindAll(gachaData => gachaData.gachaFamilyId == gachaFamilyId);
        }
    }
}
