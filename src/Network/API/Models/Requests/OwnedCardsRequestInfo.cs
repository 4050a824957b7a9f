/*
 * Defines a request with no parameters, tied through its generic base to OwnedCardsResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OwnedCardsRequestInfo")]
    public class OwnedCardsRequestInfo : RequestInfoBase<OwnedCardsResponseInfo>
    {
        public OwnedCardsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "OwnedCardsRequestInfo ( )";
        }
    }
}
