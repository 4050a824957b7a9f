/*
 * Summarizes one turn for analytics with paired left and right values: charge lists, push counts,
 * combo counts, and counts of colors still alive. The battle record keeps a list of these. The
 * turnCount here is stored as given and is not tied to the battle record's own turnCount or to the
 * entry's position in the list.
 */
using System.Collections.Generic;
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsTurnInfo")]
    public class AnalyticsTurnInfo : AnalyticsInfo
    {
        public int turnCount;
        /// <summary>
        /// Each side's charges are a list of AnalyticsChargeInfo, so a turn can hold several
        /// charges per side, or none.
        /// </summary>
        public List<AnalyticsChargeInfo> leftCharges;
        public List<AnalyticsChargeInfo> rightCharges;
        /// <summary>
        /// The push, combo and color counts are plain ints, and nothing here keeps them
        /// non-negative.
        /// </summary>
        public int leftPushes;
        public int rightPushes;
        public int leftCombo;
        public int rightCombo;
        public int leftColorsLeftAlive;
        public int rightColorsLeftAlive;

        public AnalyticsTurnInfo()
        {
        }

        public AnalyticsTurnInfo(int turnCount, List<AnalyticsChargeInfo> leftCharges, List<AnalyticsChargeInfo> rightCharges, int leftPushes, int rightPushes, int leftCombo, int rightCombo, int leftColorsLeftAlive, int rightColorsLeftAlive)
        {
            this.turnCount = turnCount;
            this.leftCharges = leftCharges;
            this.rightCharges = rightCharges;
            this.leftPushes = leftPushes;
            this.rightPushes = rightPushes;
            this.leftCombo = leftCombo;
            this.rightCombo = rightCombo;
            this.leftColorsLeftAlive = leftColorsLeftAlive;
            this.rightColorsLeftAlive = rightColorsLeftAlive;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Fields print in left-then-right pairs, in declaration order.
            builder.Append("AnalyticsTurnInfo")
                    .Append(" (")
                        .Append(" turnCount: ").Append(turnCount)
                        .Append(", leftCharges: ").Append(leftCharges)
                        .Append(", rightCharges: ").Append(rightCharges)
                        .Append(", leftPushes: ").Append(leftPushes)
                        .Append(", rightPushes: ").Append(rightPushes)
                        .Append(", leftCombo: ").Append(leftCombo)
                        .Append(", rightCombo: ").Append(rightCombo)
                        .Append(", leftColorsLeftAlive: ").Append(leftColorsLeftAlive)
                        .Append(", rightColorsLeftAlive: ").Append(rightColorsLeftAlive)
                    .Append(")");
            return builder.ToString();
        }

    }
}
