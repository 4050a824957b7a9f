/*
 * A battle API event that adds an integer battlePlayerStatus to the base id and apiEventType.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiResultEventInfo")]
    public class BattleApiResultEventInfo : BattleApiEventInfo
    {
        public int battlePlayerStatus;

        public BattleApiResultEventInfo()
        {
        }

        /// <summary>
        /// The base constructor stores id and apiEventType before battlePlayerStatus is set here.
        /// </summary>
        public BattleApiResultEventInfo(long id, int apiEventType, int battlePlayerStatus) : base(id, apiEventType)
        {
            this.battlePlayerStatus = battlePlayerStatus;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // battlePlayerStatus is printed as its raw integer, not as a named value.
            builder.Append("BattleApiResultEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                        .Append(", battlePlayerStatus: ").Append(battlePlayerStatus)
                    .Append(")");
            return builder.ToString();
        }

    }
}
