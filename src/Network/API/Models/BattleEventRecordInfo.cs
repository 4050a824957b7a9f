/*
 * Holds a point value tied to an id and an eventId. It can be built with the empty constructor
 * followed by field writes, or with the constructor that sets all three fields, and ToString
 * prints them for logs.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("BattleEventRecordInfo")]
    public class BattleEventRecordInfo : InfoBase
    {
        public long id;
        public long eventId;
        public int point;

        public BattleEventRecordInfo() {}

        public BattleEventRecordInfo(
            long id,
            long eventId,
            int point
        ){
            this.id = id;
            this.eventId = eventId;
            this.point = point;

        }

        public override string ToString()
        {
            return "BattleEventRecordInfo ( "
                + "id: " + id + ", "
                + "eventId: " + eventId + ", "
                + "point: " + point + ")";
        }
    }
}
