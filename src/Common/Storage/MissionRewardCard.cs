/*
 * Declares the card detail of a mission reward, giving the card id with its experience and rarity
 * points, and a storage that finds the detail by reward id.
 */
using System;
using Belretec.Common.Enum;
using Elrezo;

namespace Belretec.Common.Storage
{
    // mission_reward_cardテーブルのデータ
    [Serializable]
    public class MissionRewardCardData : BaseStorageData
    {
        public long missionRewardId; // mission_rewardテーブルのid(リレーション)
        public long cardId; // 報酬として入手するカード
        public int exp; // 入手したカードの経験値
        public int rarityPoint; // 入手したカードのレアポ
    }

    // mission_reward_cardテーブルのストレージクラス
    public class MissionRewardCardStorage : BaseStorage<MissionRewardCardStorage, MissionRewardCardData>
    {
        /// <summary>
        /// mission_reward_card一つ分を検索し、情報を取得
        /// </summary>
        public Option<MissionRewardCardData> GetDataListByMissionRewardId(long missionRewardId)
        {
            // Despite the List in its name, returns a single Option: the first dataList row whose
            // missionRewardId matches, or None when none does.
            LoadAll();

            foreach (MissionRewardCardData data in dataList)
            {
                if (data.missionRewardId == missionRewardId)
                    return new Some<MissionRewardCardData>(data);
            }

            return new None<MissionRewardCardData>();
        }
    }
}
