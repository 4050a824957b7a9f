/*
 * Defines a paged request tied to OpenBoxListResponseInfo, holding a start offset and a count in
 * that constructor order, both 0 with the empty constructor. It has the same shape as
 * PresentListRequestInfo and UnopenBoxListRequestInfo.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OpenBoxListRequestInfo")]
    public class OpenBoxListRequestInfo : RequestInfoBase<OpenBoxListResponseInfo>
    {
        public int     start;
        public int     count;

        public OpenBoxListRequestInfo() {}

        public OpenBoxListRequestInfo(int     start, int  count)
        {
            this.start = start;
            this.count = count;
        }

        public override string ToString()
        {
            return "OpenBoxListRequestInfo ( " +
                       "start: " + start + ", " +
                       "count: " + count + ")";
        }
    }
}
