/*
 * Defines a request with no parameters, tied through its generic base to PresentCountResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("PresentCountRequestInfo")]
    public class PresentCountRequestInfo : RequestInfoBase<PresentCountResponseInfo>
    {
        public PresentCountRequestInfo()
        {
        }

        public override string ToString()
        {
            return "PresentCountRequestInfo ( )";
        }
    }
}
