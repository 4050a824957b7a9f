/*
 * Defines a request with no parameters, tied through its generic base to
 * PaymentAppleListResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("PaymentAppleListRequestInfo")]
    public class PaymentAppleListRequestInfo : RequestInfoBase<PaymentAppleListResponseInfo>
    {
        public PaymentAppleListRequestInfo()
        {
        }

        public override string ToString()
        {
            return "PaymentAppleListRequestInfo ( )";
        }
    }
}
