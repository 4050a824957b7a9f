/*
 * Storage and row type for stages: group, difficulty, exp values, thumbnail card, scenario, turn
 * time and AI parameter ids.
 */
using Elrezo;

namespace Belretec.Common.Storage
{
    public class StageStorage : BaseStorage<StageStorage, StageData>
    {
        
    }

    public class StageData : BaseStorageData
    {
        public long groupId;
        public int difficulty;

        public int winExp;
        public int killExp;

        public long thumbnailCardId;

        public long scenarioId;
        
        public int turnTime;

        public long aiParameterId;

        /// <summary>
        /// Resolves the stage group on every read; empty when groupId has no row.
        /// </summary>
        public Option<StageGroupData> StageGroupOpt
        {
            get { return StageGroupStorage.Instance.GetDataById(groupId); }
        }
    }
}
