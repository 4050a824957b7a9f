/*
 * A battle API event that carries only the base id and apiEventType; it adds no fields, and only
 * its class and InfoType tag set it apart.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiErrorEventInfo")]
    public class BattleApiErrorEventInfo : BattleApiEventInfo
    {
        public BattleApiErrorEventInfo()
        {
        }

        /// <summary>
        /// Passes both values straight to the base constructor.
        /// </summary>
        public BattleApiErrorEventInfo(long id, int apiEventType) : base(id, apiEventType)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BattleApiErrorEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
