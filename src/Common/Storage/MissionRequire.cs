/*
 * Declares mission requirement rows, each tied to a mission with a judge type, an AND/OR flag, a
 * value and a quota. It also declares a storage that collects these rows per mission.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Common.Storage
{
    // mission_requireテーブルのデータ
    [Serializable]
    public class MissionRequireData : BaseStorageData
    {
        public long missionId; // 紐付いているmission_setのid
        public int judgeType; //"0":"バトル", "1":"バトル×クリア", "2":"キャラ入手", "3":"アイテム入手",
        public int requireType; // AND条件かOR条件か "0":"AND", "1":"OR"
        public long requireValue; // MissionRequireEnum（EnumDefineに定義） それの中で様々な分岐 "1":"バトル", "2":"キャラ入手", "3":"バトル×クリア",
        public int quota; // 数量(必要数)　作戦(mission)によって使われ方が変わるかも
    }

    // mission_requireテーブルのストレージクラス
    public class MissionRequireStorage : BaseStorage<MissionRequireStorage, MissionRequireData>
    {
        /// <summary>
        /// mission_require一つ分を検索し、情報を取得
        /// </summary>
        public List<MissionRequireData> GetDataListByMissionId(long missionId)
        {
            // Returns every requirement row whose missionId matches, not just one. The rows come
            // in dataList order as a new list, which is empty when none match.
            LoadAll();

            List<MissionRequireData> result = new List<MissionRequireData>();

            dataList.ForEach(data =>
            {
                if (data.missionId == missionId) result.Add(data);
            });

            return result;
        }
    }
}
