/*
 * Pairs an id with a lastPick timestamp, the same kind of field OwnedTileInfo carries. ToString
 * prints the timestamp with DateTime's default culture formatting.
 */
using System;
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PickInfo")]
    public class PickInfo : InfoBase
    {
        public long      id;
        public DateTime  lastPick;

        public PickInfo()
        {
        }

        public PickInfo(long      id,
                        DateTime  lastPick)
        {
            this.id = id;
            this.lastPick = lastPick;
        }

        public override string ToString()
        {
            return "PickInfo ( " +
                       "id: " + this.id + ", " +
                       "lastPick: " + this.lastPick + ")";
        }
    }
}
