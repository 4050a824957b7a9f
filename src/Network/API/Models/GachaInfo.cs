/*
 * Describes a gacha by id and name, together with its list of GachaCostInfo payment options.
 * ToString prints the list through List's own ToString, so only the type name appears.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("GachaInfo")]
    public class GachaInfo : InfoBase
    {
        public long id;
        public string name;
        public List<GachaCostInfo> costs;

        public GachaInfo() {}

        public GachaInfo(
            long id,
            string name,
            List<GachaCostInfo> costs
        ){
            this.id = id;
            this.name = name;
            this.costs = costs;

        }

        public override string ToString()
        {
            return "GachaInfo ( "
                + "id: " + id + ", "
                + "name: " + name + ", "
                + "costs: " + costs + ")";
        }
    }
}
