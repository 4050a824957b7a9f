/*
 * Defines a request with no parameters, tied through its generic base to
 * GachaStatusesResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("GachaStatusesRequestInfo")]
    public class GachaStatusesRequestInfo : RequestInfoBase<GachaStatusesResponseInfo>
    {
        public GachaStatusesRequestInfo()
        {
        }

        public override string ToString()
        {
            return "GachaStatusesRequestInfo ( )";
        }
    }
}
