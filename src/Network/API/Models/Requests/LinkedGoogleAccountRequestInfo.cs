/*
 * Defines a request with no parameters, tied through its generic base to
 * LinkedGoogleAccountResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("LinkedGoogleAccountRequestInfo")]
    public class LinkedGoogleAccountRequestInfo : RequestInfoBase<LinkedGoogleAccountResponseInfo>
    {
        public LinkedGoogleAccountRequestInfo()
        {
        }

        public override string ToString()
        {
            return "LinkedGoogleAccountRequestInfo ( )";
        }
    }
}
