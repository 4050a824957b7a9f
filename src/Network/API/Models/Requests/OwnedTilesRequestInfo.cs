/*
 * Defines a request with no parameters, tied through its generic base to OwnedTilesResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OwnedTilesRequestInfo")]
    public class OwnedTilesRequestInfo : RequestInfoBase<OwnedTilesResponseInfo>
    {
        public OwnedTilesRequestInfo()
        {
        }

        public override string ToString()
        {
            return "OwnedTilesRequestInfo ( )";
        }
    }
}
