/*
 * Defines a request with no parameters, tied through its generic base to OwnedItemsResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OwnedItemsRequestInfo")]
    public class OwnedItemsRequestInfo : RequestInfoBase<OwnedItemsResponseInfo>
    {
        public OwnedItemsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "OwnedItemsRequestInfo ( )";
        }
    }
}
