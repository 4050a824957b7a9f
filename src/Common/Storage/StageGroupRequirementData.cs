/*
 * Row pairing a stage group and difficulty with an open stage id.
 */
namespace Belretec.Common.Storage
{
    public class StageGroupRequirementData : BaseStorageData
    {
        public long groupId;
        public int difficulty;
        public long openStageId;
    }
}
