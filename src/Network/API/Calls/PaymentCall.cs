/*
 * Wraps store payments: GET lists of products per store, and posts that verify a receipt or a
 * purchase-data and signature pair. A further post makes a direct purchase by platform item id.
 * Each post has two overloads, one adding a remoteAddress key and one leaving it out, and both hit
 * the same path. The make methods only build request-info objects for the two list GETs.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class PaymentCall
    {
        private BelretecClient client;
        public PaymentCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<PaymentAppleListResponseInfo> PaymentAppleList()
        {
            return client.Get<PaymentAppleListResponseInfo>("/api/payment/payment_apple_list");
        }
        public PaymentAppleListRequestInfo makePaymentAppleListRequestInfo()
        {
            return new PaymentAppleListRequestInfo();
        }
        public APIRequest<PaymentGoogleListResponseInfo> PaymentGoogleList()
        {
            return client.Get<PaymentGoogleListResponseInfo>("/api/payment/payment_google_list");
        }
        public PaymentGoogleListRequestInfo makePaymentGoogleListRequestInfo()
        {
            return new PaymentGoogleListRequestInfo();
        }
        /// <summary>
        /// Posts the receipt string with the caller's remoteAddress; the receipt is sent as given,
        /// with no encoding or checks here.
        /// </summary>
        public APIRequest<PaymentAppleVerifyResponseInfo> PaymentAppleVerify(string receipt, string remoteAddress)
        {
            var parameters = new Dictionary<string,object> {
                { "receipt", receipt},
                { "remoteAddress", remoteAddress},
            };
            return client.Post<PaymentAppleVerifyResponseInfo>("/api/payment/payment_apple_verify", parameters);
        }
        /// <summary>
        /// purchaseData and signature travel as two separate keys and are sent exactly as given.
        /// </summary>
        public APIRequest<PaymentGoogleVerifyResponseInfo> PaymentGoogleVerify(string purchaseData, string signature, string remoteAddress)
        {
            var parameters = new Dictionary<string,object> {
                { "purchaseData", purchaseData},
                { "signature", signature},
                { "remoteAddress", remoteAddress},
            };
            return client.Post<PaymentGoogleVerifyResponseInfo>("/api/payment/payment_google_verify", parameters);
        }
        /// <summary>
        /// Buys by platformItemId alone, with no receipt or signature in the body.
        /// </summary>
        public APIRequest<PurchaseDirectlyResponseInfo> PurchaseDirectly(string platformItemId, string remoteAddress)
        {
            var parameters = new Dictionary<string,object> {
                { "platformItemId", platformItemId},
                { "remoteAddress", remoteAddress},
            };
            return client.Post<PurchaseDirectlyResponseInfo>("/api/payment/purchase_directly", parameters);
        }
        /// <summary>
        /// Same path as the two-argument overload, but the body holds only "receipt"; C# picks this
        /// overload when no address is passed.
        /// </summary>
        public APIRequest<PaymentAppleVerifyResponseInfo> PaymentAppleVerify(string receipt)
        {
            var parameters = new Dictionary<string,object> {
                { "receipt", receipt},
            };
            return client.Post<PaymentAppleVerifyResponseInfo>("/api/payment/payment_apple_verify", parameters);
        }
        /// <summary>
        /// Overload without remoteAddress; the body holds just purchaseData and signature.
        /// </summary>
        public APIRequest<PaymentGoogleVerifyResponseInfo> PaymentGoogleVerify(string purchaseData, string signature)
        {
            var parameters = new Dictionary<string,object> {
                { "purchaseData", purchaseData},
                { "signature", signature},
            };
            return client.Post<PaymentGoogleVerifyResponseInfo>("/api/payment/payment_google_verify", parameters);
        }
        /// <summary>
        /// Overload without remoteAddress, so the body holds only "platformItemId".
        /// </summary>
        public APIRequest<PurchaseDirectlyResponseInfo> PurchaseDirectly(string platformItemId)
        {
            var parameters = new Dictionary<string,object> {
                { "platformItemId", platformItemId},
            };
            return client.Post<PurchaseDirectlyResponseInfo>("/api/payment/purchase_directly", parameters);
        }
    }
}
