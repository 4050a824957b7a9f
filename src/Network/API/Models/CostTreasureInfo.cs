/*
 * Wraps a TreasureInfo cost together with a flag named isOnlyPaidGem. Both values are set by the
 * full constructor or by direct field writes, and ToString prints them.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("CostTreasureInfo")]
    public class CostTreasureInfo : InfoBase
    {
        public TreasureInfo cost;
        public bool isOnlyPaidGem;

        public CostTreasureInfo() {}

        public CostTreasureInfo(
            TreasureInfo cost,
            bool isOnlyPaidGem
        ){
            this.cost = cost;
            this.isOnlyPaidGem = isOnlyPaidGem;

        }

        public override string ToString()
        {
            return "CostTreasureInfo ( "
                + "cost: " + cost + ", "
                + "isOnlyPaidGem: " + isOnlyPaidGem + ")";
        }
    }
}
