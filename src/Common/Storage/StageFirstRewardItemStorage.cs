/*
 * Storage for the item rows of stage first rewards, searched after LoadAll.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageFirstRewardItemStorage : BaseStorage<StageFirstRewardItemStorage, StageFirstRewardItemData>
    {
        /// <summary>
        /// Returns the first row with the given reward id, or an empty option.
        /// </summary>
        public Option<StageFirstRewardItemData> GetDataByStageFirstRewardId(long stageFirstRewardId)
        {
            LoadAll();
            return dataList.FirstOpt(data => data.stageFirstRewardId == stageFirstRewardId);
        }
    }

    public class StageFirstRewardItemData : BaseStorageData
    {
        public long stageFirstRewardId;
        public int itemType;
    }
}
