/*
 * Describes an event by id, a start date, an end date and a dayOfWeek number. The class stores and
 * prints these values and does not itself test whether a given time falls in the range or on the
 * day.
 */
using UnityEngine;
using System;

namespace Belretec.Network.API.Models
{
    [InfoType("EventInfo")]
    public class EventInfo : InfoBase
    {
        public long id;
        public DateTime startDate;
        public DateTime endDate;
        public int dayOfWeek;

        public EventInfo() {}

        public EventInfo(
            long id,
            DateTime startDate,
            DateTime endDate,
            int dayOfWeek
        ){
            this.id = id;
            this.startDate = startDate;
            this.endDate = endDate;
            this.dayOfWeek = dayOfWeek;

        }

        public override string ToString()
        {
            return "EventInfo ( "
                + "id: " + id + ", "
                + "startDate: " + startDate + ", "
                + "endDate: " + endDate + ", "
                + "dayOfWeek: " + dayOfWeek + ")";
        }
    }
}
