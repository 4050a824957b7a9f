/*
 * Stores one starting placement for analytics as a square location plus a color code; battle
 * records keep one list of these per side.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AnalyticsInitFormation")]
    public class AnalyticsInitFormation : AnalyticsInfo
    {
        public SquareLocInfo loc;
        public int color;

        public AnalyticsInitFormation()
        {
        }

        public AnalyticsInitFormation(SquareLocInfo loc, int color)
        {
            this.loc = loc;
            this.color = color;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // loc is appended through its own ToString, and a null loc leaves the value blank.
            builder.Append("AnalyticsInitFormation")
                    .Append(" (")
                        .Append(" loc: ").Append(loc)
                        .Append(", color: ").Append(color)
                    .Append(")");
            return builder.ToString();
        }

    }
}
