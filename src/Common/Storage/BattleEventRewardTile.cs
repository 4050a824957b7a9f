/*
 * Holds rows that attach a tile id to a battle event reward; BattleEventRewardData.TreasureTileId
 * resolves through this storage.
 */
using System;
using Belretec.Common.Enum;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class BattleEventRewardTileData : BaseStorageData
    {
        public long battleEventRewardId;
        public long tileId;
    }

    public class BattleEventRewardTileStorage : BaseStorage<BattleEventRewardTileStorage, BattleEventRewardTileData>
    {
        public Elrezo.Option<BattleEventRewardTileData> GetDataByBattleEventRewardId(long id)
        {
            // After LoadAll, returns the first dataList row whose battleEventRewardId matches, or
            // None when none does.
            LoadAll();
            return dataList.FirstOpt(data => data.battleEventRewardId == id);
        }
    }
}
