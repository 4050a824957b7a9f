/*
 * Carries the treasures granted as a mission reward; unlike the gacha result model it updates no
 * caches and only stores and prints the list.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("MissionRewardInfo")]
    public class MissionRewardInfo : InfoBase
    {
        // Extended variable
        public List<RewardTreasureInfo> treasureInfos;

        public MissionRewardInfo()
        {
        }

        public MissionRewardInfo(List<RewardTreasureInfo> treasureInfos)
        {
            this.treasureInfos = treasureInfos;
        }

        public override string ToString()
        {
            return $"MissionRewardInfo ( " +
                $"treasureInfos: {treasureInfos}"+
                ")";
        }
    }
}
