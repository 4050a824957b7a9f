/*
 * A battle API event that adds nothing to the base id and apiEventType and is told apart only by
 * its class and InfoType tag.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiResignEventInfo")]
    public class BattleApiResignEventInfo : BattleApiEventInfo
    {
        public BattleApiResignEventInfo()
        {
        }

        /// <summary>
        /// Both arguments go to the base constructor, so this body has nothing to set.
        /// </summary>
        public BattleApiResignEventInfo(long id, int apiEventType) : base(id, apiEventType)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The output uses this class's name as its label.
            builder.Append("BattleApiResignEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
