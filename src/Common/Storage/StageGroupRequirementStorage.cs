/*
 * Storage for stage group requirement rows, with no extra queries.
 */
namespace Belretec.Common.Storage
{
    public class StageGroupRequirementStorage :BaseStorage<StageGroupRequirementStorage,StageGroupRequirementData>
    {
        
    }
}
