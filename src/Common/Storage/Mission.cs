/*
 * Describes mission rows with a sorting order and resolves their requirement and reward rows by
 * mission id through the other mission storages. The list properties rescan those storages on
 * every access.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Common.Storage
{
    #region Mission
    // missionsテーブルのデータ
    [Serializable]
    public class MissionData : BaseStorageDataWithSortingOrder
    {
        public string title; // 作戦のタイトル
        public int missionType; // 作戦の種類
        public int missionFrequencyType; // 受領制限タイプ　"0":"毎日", "1":"毎週", "2":"毎月"
        public string explanation; // 作戦の説明
        public string pgsAchievementId;

        /// <summary>
        /// Each read runs a fresh scan of MissionRequireStorage and returns a new list.
        /// </summary>
        public List<MissionRequireData> MissionRequireList
        {
            get { return MissionRequireStorage.Instance.GetDataListByMissionId(id); }
        }

        public List<MissionRewardData> MissionRewardList
        {
            get { return MissionRewardStorage.Instance.GetDataListByMissionId(id); }
        }

        /// <summary>
        /// Reuses MissionRewardList and converts each element to the quantified treasure icon
        /// interface, giving a new list in the same order as the reward list.
        /// </summary>
        public List<IQuantifiableTreasureIconOwner> MissionRewardInterfaceList
        {
            get
            {
                return MissionRewardList.ConvertAll<IQuantifiableTreasureIconOwner>(x => x);
            }
        }
    }

    // missionsテーブルのストレージクラス
    public class MissionStorage : BaseStorageWithSortingOrder<MissionStorage, MissionData>
    {
    }
    #endregion//Mission
}
