/*
 * Pairs a gacha id with a count for that gacha. Both are set by the full constructor or by field
 * writes, and ToString prints them.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("GachaStatusInfo")]
    public class GachaStatusInfo : InfoBase
    {
        public long gachaId;
        public int count;

        public GachaStatusInfo() {}

        public GachaStatusInfo(
            long gachaId,
            int count
        ){
            this.gachaId = gachaId;
            this.count = count;

        }

        public override string ToString()
        {
            return "GachaStatusInfo ( "
                + "gachaId: " + gachaId + ", "
                + "count: " + count + ")";
        }
    }
}
