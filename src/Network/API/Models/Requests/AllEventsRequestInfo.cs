/*
 * Defines a request with no parameters, tied through its generic base to AllEventsResponseInfo, so
 * ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("AllEventsRequestInfo")]
    public class AllEventsRequestInfo : RequestInfoBase<AllEventsResponseInfo>
    {
        public AllEventsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "AllEventsRequestInfo ( )";
        }
    }
}
