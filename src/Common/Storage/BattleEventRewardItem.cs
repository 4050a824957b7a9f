/*
 * Holds rows that attach an item type to a battle event reward;
 * BattleEventRewardData.TreasureItemType resolves through this storage.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class BattleEventRewardItemData : BaseStorageData
    {
        public long battleEventRewardId;
        public int itemType;
    }

    public class BattleEventRewardItemStorage : BaseStorage<BattleEventRewardItemStorage, BattleEventRewardItemData>
    {
        public Elrezo.Option<BattleEventRewardItemData> GetDataByBattleEventRewardId(long id)
        {
            // Calls LoadAll before scanning dataList and returns the first row whose
            // battleEventRewardId equals id, or None; later rows with the same id are ignored.
            LoadAll();
            return dataList.FirstOpt(data => data.battleEventRewardId == id);
        }
    }
}
