/*
 * Finds the first rarity row with a given rank after reloading all rows. CardData and RarityData
 * resolve rarities through its Instance.
 */
using Elrezo;

namespace Belretec.Common.Storage {
public class RarityStorage : BaseStorageWithSortingOrder<RarityStorage, RarityData> {

    // 指定したランクのデータを検索
    public Option<RarityData> GetDataByRank(long rank) {
        LoadAll();
        return dataList.FirstOpt(data => data.rank == rank);
    }

}
}
