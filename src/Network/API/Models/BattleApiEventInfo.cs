/*
 * Abstract base for battle API events, giving every variant an id and an integer apiEventType;
 * subclasses pass both through their own constructors and print them first in ToString.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleApiEventInfo")]
    public abstract class BattleApiEventInfo : InfoBase
    {
        public long id;
        public int apiEventType;

        /// <summary>
        /// Required because the subclasses' parameterless constructors call it implicitly; it
        /// leaves id and apiEventType at zero.
        /// </summary>
        public BattleApiEventInfo()
        {
        }

        public BattleApiEventInfo(long id, int apiEventType)
        {
            this.id = id;
            this.apiEventType = apiEventType;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BattleApiEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", apiEventType: ").Append(apiEventType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
