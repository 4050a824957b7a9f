/*
 * Defines a request with no parameters, tied through its generic base to GetSettingResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("GetSettingRequestInfo")]
    public class GetSettingRequestInfo : RequestInfoBase<GetSettingResponseInfo>
    {
        public GetSettingRequestInfo() {}

        public override string ToString()
        {
            return "GetSettingRequestInfo ( )";
        }
    }
}
