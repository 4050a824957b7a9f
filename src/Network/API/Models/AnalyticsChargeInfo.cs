/*
 * Records one charge for analytics as an attempted amount, the amount that succeeded, and the
 * captain involved; AnalyticsTurnInfo keeps lists of these for each side.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsChargeInfo")]
    public class AnalyticsChargeInfo : AnalyticsInfo
    {
        public int attemptedAmount;
        public int successfulAmount;
        public AnalyticsCaptainInfo captain;

        public AnalyticsChargeInfo()
        {
        }

        public AnalyticsChargeInfo(int attemptedAmount, int successfulAmount, AnalyticsCaptainInfo captain)
        {
            // No relation between the two amounts is enforced here.
            this.attemptedAmount = attemptedAmount;
            this.successfulAmount = successfulAmount;
            this.captain = captain;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null captain leaves its value blank in the output.
            builder.Append("AnalyticsChargeInfo")
                    .Append(" (")
                        .Append(" attemptedAmount: ").Append(attemptedAmount)
                        .Append(", successfulAmount: ").Append(successfulAmount)
                        .Append(", captain: ").Append(captain)
                    .Append(")");
            return builder.ToString();
        }

    }
}
