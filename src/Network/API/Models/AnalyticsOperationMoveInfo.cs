/*
 * Records one move for analytics as a turn, an isLeft side flag, a distance, and an isCaptain
 * flag.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsOperationMoveInfo")]
    public class AnalyticsOperationMoveInfo : AnalyticsInfo
    {
        public int turn;
        public bool isLeft;
        public int distance;
        public bool isCaptain;

        public AnalyticsOperationMoveInfo()
        {
        }

        public AnalyticsOperationMoveInfo(int turn, bool isLeft, int distance, bool isCaptain)
        {
            // All four values are stored as given; no sign or range is enforced on turn or
            // distance.
            this.turn = turn;
            this.isLeft = isLeft;
            this.distance = distance;
            this.isCaptain = isCaptain;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The boolean fields print as True or False through StringBuilder.Append(bool).
            builder.Append("AnalyticsOperationMoveInfo")
                    .Append(" (")
                        .Append(" turn: ").Append(turn)
                        .Append(", isLeft: ").Append(isLeft)
                        .Append(", distance: ").Append(distance)
                        .Append(", isCaptain: ").Append(isCaptain)
                    .Append(")");
            return builder.ToString();
        }

    }
}
