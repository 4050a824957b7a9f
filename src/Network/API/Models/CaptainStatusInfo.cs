/*
 * Pairs a color with whether the captain of that color is living. It has a full constructor and a
 * ToString that prints both values.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("CaptainStatusInfo")]
    public class CaptainStatusInfo : InfoBase
    {
        public int color;
        public bool living;

        public CaptainStatusInfo() {}

        public CaptainStatusInfo(
            int color,
            bool living
        ){
            this.color = color;
            this.living = living;

        }

        public override string ToString()
        {
            return "CaptainStatusInfo ( "
                + "color: " + color + ", "
                + "living: " + living + ")";
        }
    }
}
