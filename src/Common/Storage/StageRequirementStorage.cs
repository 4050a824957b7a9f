/*
 * Storage and row type pairing a stage with the open stage id it refers to.
 */
namespace Belretec.Common.Storage
{
    public class StageRequirementStorage:BaseStorage<StageRequirementStorage,StageRequirementData>
    {
        
    }

    public class StageRequirementData : BaseStorageData
    {
        public long stageId;
        public long openStageId;
        
    }
}
