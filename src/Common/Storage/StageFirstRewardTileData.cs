/*
 * Row linking a stage first reward id to a tile id.
 */
namespace Belretec.Common.Storage
{
    public class StageFirstRewardTileData : BaseStorageData
    {
        public long stageFirstRewardId;
        public long tileId;
    }
}
