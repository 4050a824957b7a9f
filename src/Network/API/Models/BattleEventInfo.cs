/*
 * Links a battle-event id to an event id and an integer event type; AllEventInfo holds these in
 * its battleEvents list.
 */
using System.Text;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleEventInfo")]
    public class BattleEventInfo : InfoBase
    {
        public long id;
        /// <summary>
        /// AllEventInfo's date filtering does not read that list; it finds battle events through
        /// banners instead.
        /// </summary>
        public long eventId;
        public int eventType;

        public BattleEventInfo()
        {
        }

        public BattleEventInfo(long id, long eventId, int eventType)
        {
            this.id = id;
            this.eventId = eventId;
            this.eventType = eventType;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BattleEventInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", eventId: ").Append(eventId)
                        .Append(", eventType: ").Append(eventType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
