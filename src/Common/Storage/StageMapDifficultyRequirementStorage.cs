/*
 * Lists the difficulty requirement rows for a stage map, each naming a difficulty and an open
 * stage id.
 */
using System.Collections.Generic;
using System.Linq;
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageMapDifficultyRequirementStorage : BaseStorage<StageMapDifficultyRequirementStorage, StageMapDifficultyRequirementData>
    {
        /// <summary>
        /// LoadAll runs before filtering; a map with no rows yields an empty list.
        /// </summary>
        public List<StageMapDifficultyRequirementData> GetDataByMapId(long mapId)
        {
            LoadAll();
            return dataList.Where(data => data.mapId == mapId).ToList();
        }
    }

    public class StageMapDifficultyRequirementData : BaseStorageData
    {
        public long mapId;
        public int difficulty;
        public long openStageId;
    }
}
