/*
 * Describes mission reward rows as quantified treasure icon owners. Each item, card or tile id
 * comes from the first matching row in the per-reward item, card or tile storage. Each id property
 * returns -1 when the treasure type differs or no detail row references the reward, and the
 * storage collects rewards per mission.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Common.Storage
{
    // missions_rewardテーブルのデータ
    [Serializable]
    public class MissionRewardData : BaseStorageData
        , ITreasureIconOwner
        , IQuantifiableTreasureIconOwner
    {
        public long missionId; // missionのid
        public int treasureType; // 報酬の種類 "1":"ゲーム内マネー", "2":"ジェム", "3":"カード", "4":"枝葉", "5":"アイテム"
        public int quantity; // 報酬数

        public int TreasureType
        {
            get { return treasureType; }
        }

        /// <summary>
        /// A reward that is not an Item gives -1. Otherwise the first item row whose
        /// missionRewardId equals this id supplies itemType, or the result is -1 when there is no
        /// such row.
        /// </summary>
        public int TreasureItemType
        {
            get
            {
                if (treasureType != (int)TreasureEnum.Item)
                    return -1;
                return MissionRewardItemStorage.Instance.GetDataListByMissionRewardId(id)
                    .Map(data => data.itemType)
                    .GetOrElse(-1);
            }
        }

        /// <summary>
        /// Applies to card rewards only; the card id comes from MissionRewardCardStorage and falls
        /// back to -1.
        /// </summary>
        public long TreasureCardId
        {
            get
            {
                if (treasureType != (int)TreasureEnum.Card)
                    return -1;
                return MissionRewardCardStorage.Instance.GetDataListByMissionRewardId(id)
                    .Map(data => data.cardId)
                    .GetOrElse(-1);
            }
        }

        /// <summary>
        /// Tile rewards use the Island treasure type; for example, a row with treasureType Island
        /// but no tile row yields -1.
        /// </summary>
        public long TreasureTileId
        {
            get
            {
                if (treasureType != (int)TreasureEnum.Island)
                    return -1;
                return MissionRewardTileStorage.Instance.GetDataListByMissionRewardId(id)
                    .Map(data => data.tileId)
                    .GetOrElse(-1);
            }
        }

        /// <summary>
        /// Never null; it wraps the stored quantity.
        /// </summary>
        public int? Quantity
        {
            get { return quantity; }
        }
    }

    // missions_rewardテーブルのストレージクラス
    public class MissionRewardStorage : BaseStorage<MissionRewardStorage, MissionRewardData>
    {
        /// <summary>
        /// mission_reward一つ分を検索し、情報を取得
        /// </summary>
        public List<MissionRewardData> GetDataListByMissionId(long missionId)
        {
            // Returns every reward row with this missionId in dataList order as a new list, which
            // is empty when none match.
            LoadAll();

            List<MissionRewardData> result = new List<MissionRewardData>();

            dataList.ForEach(data =>
            {
                if (data.missionId == missionId) result.Add(data);
            });

            return result;
        }
    }
}
