/*
 * Defines a request with no parameters, tied through its generic base to
 * OwnedFormationsResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OwnedFormationsRequestInfo")]
    public class OwnedFormationsRequestInfo : RequestInfoBase<OwnedFormationsResponseInfo>
    {
        public OwnedFormationsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "OwnedFormationsRequestInfo ( )";
        }
    }
}
