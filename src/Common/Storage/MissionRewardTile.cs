/*
 * Declares the tile detail of a mission reward and a storage that finds it by reward id;
 * MissionRewardData uses it to resolve TreasureTileId.
 */
using System;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Common.Storage
{
    // mission_reward_tileテーブルのデータ
    [Serializable]
    public class MissionRewardTileData : BaseStorageData
    {
        public long missionRewardId; // mission_rewardテーブルのidと紐付く
        public long tileId;
    }

    // mission_reward_tileテーブルのストレージクラス
    public class MissionRewardTileStorage : BaseStorage<MissionRewardTileStorage, MissionRewardTileData>
    {
        public Option<MissionRewardTileData> GetDataListByMissionRewardId(long missionRewardId)
        {
            // After LoadAll, scans dataList and returns only the first matching row, or None when
            // none matches.
            LoadAll();

            foreach (MissionRewardTileData data in dataList)
            {
                if (data.missionRewardId == missionRewardId)
                    return new Some<MissionRewardTileData>(data);
            }

            return new None<MissionRewardTileData>();
        }
    }
}
