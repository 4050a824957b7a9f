/*
 * Records a captain's death for analytics as a turn, the captain, and a front distance.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsDeathInfo")]
    public class AnalyticsDeathInfo : AnalyticsInfo
    {
        public int turn;
        public AnalyticsCaptainInfo captain;
        public int frontDistance;

        public AnalyticsDeathInfo()
        {
        }

        public AnalyticsDeathInfo(int turn, AnalyticsCaptainInfo captain, int frontDistance)
        {
            // Values are stored as given; turn is not checked against the battle's turnCount.
            this.turn = turn;
            this.captain = captain;
            this.frontDistance = frontDistance;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Prints turn, captain and frontDistance; the captain expands through its own
            // ToString.
            builder.Append("AnalyticsDeathInfo")
                    .Append(" (")
                        .Append(" turn: ").Append(turn)
                        .Append(", captain: ").Append(captain)
                        .Append(", frontDistance: ").Append(frontDistance)
                    .Append(")");
            return builder.ToString();
        }

    }
}
