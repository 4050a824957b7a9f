/*
 * Defines a paged request tied to UnopenBoxListResponseInfo, holding a start offset and a count in
 * that constructor order, both 0 with the empty constructor. It has the same shape as
 * OpenBoxListRequestInfo and PresentListRequestInfo.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("UnopenBoxListRequestInfo")]
    public class UnopenBoxListRequestInfo : RequestInfoBase<UnopenBoxListResponseInfo>
    {
        public int     start;
        public int     count;

        public UnopenBoxListRequestInfo() {}

        public UnopenBoxListRequestInfo(int     start, int  count)
        {
            this.start = start;
            this.count = count;
        }

        public override string ToString()
        {
            return "UnopenBoxListRequestInfo ( " +
                       "start: " + start + ", " +
                       "count: " + count + ")";
        }
    }
}
