/*
 * Identifies a player in battle analytics by player id and an integer rate; the battle record
 * keeps it as selfPlayer.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsPlayerInfo")]
    public class AnalyticsPlayerInfo : AnalyticsInfo
    {
        public long playerId;
        public int rate;

        public AnalyticsPlayerInfo()
        {
        }

        public AnalyticsPlayerInfo(long playerId, int rate)
        {
            this.playerId = playerId;
            this.rate = rate;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Produces the compact form that is embedded when a battle record prints its
            // selfPlayer field.
            builder.Append("AnalyticsPlayerInfo")
                    .Append(" (")
                        .Append(" playerId: ").Append(playerId)
                        .Append(", rate: ").Append(rate)
                    .Append(")");
            return builder.ToString();
        }

    }
}
