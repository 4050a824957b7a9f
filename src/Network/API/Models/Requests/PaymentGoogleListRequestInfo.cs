/*
 * Defines a request with no parameters, tied through its generic base to
 * PaymentGoogleListResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("PaymentGoogleListRequestInfo")]
    public class PaymentGoogleListRequestInfo : RequestInfoBase<PaymentGoogleListResponseInfo>
    {
        public PaymentGoogleListRequestInfo()
        {
        }

        public override string ToString()
        {
            return "PaymentGoogleListRequestInfo ( )";
        }
    }
}
