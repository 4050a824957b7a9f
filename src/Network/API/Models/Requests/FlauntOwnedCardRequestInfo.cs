/*
 * Defines a request with no parameters, tied through its generic base to
 * FlauntOwnedCardResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("FlauntOwnedCardRequestInfo")]
    public class FlauntOwnedCardRequestInfo : RequestInfoBase<FlauntOwnedCardResponseInfo>
    {
        public FlauntOwnedCardRequestInfo()
        {
        }

        public override string ToString()
        {
            return "FlauntOwnedCardRequestInfo ( )";
        }
    }
}
