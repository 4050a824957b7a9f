/*
 * Defines a request with no parameters, tied through its generic base to StatusesResponseInfo, so
 * ToString prints only the class name.
 */
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("StatusesRequestInfo")]
    public class StatusesRequestInfo : RequestInfoBase<StatusesResponseInfo>
    {
        public StatusesRequestInfo()
        {
        }

        public override string ToString()
        {
            return "StatusesRequestInfo ( )";
        }
    }
}
