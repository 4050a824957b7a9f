/*
 * Describes one boost by its boost type id and the start and end times of its window. The class
 * only stores and prints these values and does no check of the window itself.
 */
using UnityEngine;
using System;

namespace Belretec.Network.API.Models
{
    [InfoType("BoostInfo")]
    public class BoostInfo : InfoBase
    {
        public int boostTypeId;
        public DateTime start;
        public DateTime end;

        public BoostInfo() {}

        public BoostInfo(
            int boostTypeId,
            DateTime start,
            DateTime end
        ){
            this.boostTypeId = boostTypeId;
            this.start = start;
            this.end = end;

        }

        public override string ToString()
        {
            return "BoostInfo ( "
                + "boostTypeId: " + boostTypeId + ", "
                + "start: " + start + ", "
                + "end: " + end + ")";
        }
    }
}
