/*
 * Declares the item detail of a mission reward and a storage that finds it by reward id;
 * MissionRewardData uses it to resolve TreasureItemType.
 */
using System;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Common.Storage
{
    // missions_reward_itemテーブルのデータ
    [Serializable]
    public class MissionRewardItemData : BaseStorageData
    {
        public long missionRewardId; // mission_rewardのid 紐付き用
        public int itemType;
    }

    // missions_reward_itemテーブルのストレージ
    public class MissionRewardItemStorage : BaseStorage<MissionRewardItemStorage, MissionRewardItemData>
    {
        public Option<MissionRewardItemData> GetDataListByMissionRewardId(long missionRewardId)
        {
            // After LoadAll, scans dataList and returns only the first matching row, or None when
            // none matches.
            LoadAll();

            foreach (MissionRewardItemData data in dataList)
            {
                if (data.missionRewardId == missionRewardId)
                    return new Some<MissionRewardItemData>(data);
            }

            return new None<MissionRewardItemData>();
        }
    }
}
