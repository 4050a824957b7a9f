/*
 * Records how far one mission requirement has advanced; MissionStatusInfo matches these entries to
 * requirements by missionRequireId and compares count against the requirement's quota.
 */
namespace Belretec.Network.API.Models
{
    [InfoType("MissionProgressInfo")]
    public class MissionProgressInfo : InfoBase
    {
        // Extended variable
        public long missionRequireId;
        public int count;

        public MissionProgressInfo()
        {
        }

        public MissionProgressInfo(long missionRequireId, int count)
        {
            this.missionRequireId = missionRequireId;
            this.count = count;
        }

        public override string ToString()
        {
            return $"MissionProgressInfo ( " +
                $"missionRequireId: {missionRequireId}, " +
                $"count: {count}"+
                ")";
        }
    }
}
