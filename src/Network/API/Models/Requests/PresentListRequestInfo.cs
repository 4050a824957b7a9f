/*
 * Defines a paged request tied to PresentListResponseInfo, holding a start offset and a count in
 * that constructor order, both 0 with the empty constructor. It has the same shape as
 * OpenBoxListRequestInfo and UnopenBoxListRequestInfo.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("PresentListRequestInfo")]
    public class PresentListRequestInfo : RequestInfoBase<PresentListResponseInfo>
    {
        public int     start;
        public int     count;

        public PresentListRequestInfo() {}

        public PresentListRequestInfo(int     start, int  count)
        {
            this.start = start;
            this.count = count;
        }

        public override string ToString()
        {
            return "PresentListRequestInfo ( " +
                       "start: " + start + ", " +
                       "count: " + count + ")";
        }
    }
}
