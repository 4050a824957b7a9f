/*
 * A battle API event with no fields beyond the base id and apiEventType; only its class and
 * InfoType tag distinguish it from the other variants.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiReadyEventInfo")]
    public class BattleApiReadyEventInfo : BattleApiEventInfo
    {
        public BattleApiReadyEventInfo()
        {
        }

        /// <summary>
        /// Forwards both values to the base constructor unchanged.
        /// </summary>
        public BattleApiReadyEventInfo(long id, int apiEventType) : base(id, apiEventType)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BattleApiReadyEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
