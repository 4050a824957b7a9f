/*
 * Identifies a captain card in battle analytics by card id, experience, color code and side flag,
 * and is embedded in attack, skill, passive-skill, death and charge records and in battle decks.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsCaptainInfo")]
    public class AnalyticsCaptainInfo : AnalyticsInfo
    {
        public long cardId;
        public long exp;
        public int color;
        public bool isLeft;

        public AnalyticsCaptainInfo()
        {
        }

        public AnalyticsCaptainInfo(long cardId, long exp, int color, bool isLeft)
        {
            this.cardId = cardId;
            this.exp = exp;
            this.color = color;
            this.isLeft = isLeft;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Produces the single-line form that the other Analytics records embed when they print
            // their captain field.
            builder.Append("AnalyticsCaptainInfo")
                    .Append(" (")
                        .Append(" cardId: ").Append(cardId)
                        .Append(", exp: ").Append(exp)
                        .Append(", color: ").Append(color)
                        .Append(", isLeft: ").Append(isLeft)
                    .Append(")");
            return builder.ToString();
        }

    }
}
