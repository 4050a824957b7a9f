/*
 * Record of per-id AI tuning values: integer weights, operation counts, a target front line and
 * one flag.
 */
namespace Belretec.Common.Storage
{
    public class BasicAIParameterData : BaseStorageData
    {
        public int energeticHealthRatioPermill;
        public int skillWeightPermill;
        public int passiveWeightPermill;
        public bool ignoreOpponentAction;
        public int targetFrontLine;
        public int quitOperationCount;
        public int maxOperationCount;
    }
}
