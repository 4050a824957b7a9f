/*
 * Describes one way to pay for a gacha: the resource id to spend and how much of it, as listed in
 * GachaInfo.costs.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("GachaCostInfo")]
    public class GachaCostInfo : InfoBase
    {
        public long resourceId;
        public int cost;

        public GachaCostInfo() {}

        public GachaCostInfo(
            long resourceId,
            int cost
        ){
            this.resourceId = resourceId;
            this.cost = cost;

        }

        public override string ToString()
        {
            return "GachaCostInfo ( "
                + "resourceId: " + resourceId + ", "
                + "cost: " + cost + ")";
        }
    }
}
