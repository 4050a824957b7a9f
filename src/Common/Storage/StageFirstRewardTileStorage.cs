/*
 * Returns the first tile row for a stage first reward id after LoadAll, or an empty option when
 * none matches.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageFirstRewardTileStorage : BaseStorage<StageFirstRewardTileStorage, StageFirstRewardTileData>
    {
        public Option<StageFirstRewardTileData> GetDataByStageFirstRewardId(long stageFirstRewardId)
        {
            LoadAll();
            return dataList.FirstOpt(data => data.stageFirstRewardId == stageFirstRewardId);
        }
    }
}
