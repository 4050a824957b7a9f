/*
 * Finds the card row for a stage first reward id after loading all rows. Only the first match is
 * returned, and no match gives an empty option.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageFirstRewardCardStorage :BaseStorage<StageFirstRewardCardStorage,StageFirstRewardCardData>
    {
        public Option<StageFirstRewardCardData> GetDataByStageFirstRewardId(long stageFirstRewardId)
        {
            LoadAll();
            return dataList.FirstOpt(data => data.stageFirstRewardId == stageFirstRewardId);
        }
    }
}
