/*
 * Wraps PaymentCall to send Apple and Google store payment requests and direct purchases through
 * the shared BelretecClient, returning each result as a Future. There are two layers. The raw
 * methods return the response info unchanged. VerifyReceiptData, VerifySignature and the
 * one-argument PurchaseDirectly instead map the response into a PaymentResponseModel and attach
 * onSuccess, so a successful result writes its data into the cache. The make...RequestInfo methods
 * only build request objects and send nothing.
 */
using System.Collections.Generic;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Calls;
using Belretec.Payment;
using Belretec.Payment.Models;
using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class PaymentManager
	{
		BelretecClient client;
		PaymentCall paymentCall;

		public PaymentManager (BelretecClient client)
		{
			this.client = client;
			// The client is handed to PaymentCall here, so every request from this manager goes
			// through that same client.
			paymentCall = new PaymentCall (this.client);
		}

		public Future<PaymentAppleListResponseInfo> PaymentAppleList ()
		{
			var future = paymentCall.PaymentAppleList ().Call ();
			return future;
		}

		public PaymentAppleListRequestInfo makePaymentAppleListRequestInfo ()
		{
			return paymentCall.makePaymentAppleListRequestInfo ();
		}

		public Future<PaymentGoogleListResponseInfo> PaymentGoogleList ()
		{
			var future = paymentCall.PaymentGoogleList ().Call ();
			return future;
		}

		public PaymentGoogleListRequestInfo makePaymentGoogleListRequestInfo ()
		{
			return paymentCall.makePaymentGoogleListRequestInfo ();
		}

		public Future<PaymentAppleVerifyResponseInfo> PaymentAppleVerify (string receipt, string remoteAddress)
		{
			var future = paymentCall.PaymentAppleVerify (receipt, remoteAddress)
				.Call ();
			return future;
		}

		public Future<PaymentGoogleVerifyResponseInfo> PaymentGoogleVerify (string purchaseData, string signature, string remoteAddress)
		{
			var future = paymentCall.PaymentGoogleVerify (purchaseData, signature, remoteAddress).Call ();
			return future;
		}

		public Future<PurchaseDirectlyResponseInfo> PurchaseDirectly (string platformItemId, string remoteAddress)
		{
			var future = paymentCall.PurchaseDirectly (platformItemId, remoteAddress).Call ();
			return future;
		}

		/// <summary>
		/// Builds the item list from the Google list request by mapping the response to its items
		/// field; nothing is cached here.
		/// </summary>
		public Future<List<PaymentItemInfo>> GetPaymentItems ()
		{
			var future = paymentCall.PaymentGoogleList ()
				.Call ()
				.Map ((PaymentGoogleListResponseInfo res) => {
					return res.items;
				});
			return future;
		}

		/// <summary>
		/// Uses the one-argument PaymentAppleVerify, so no remote address is passed, and the cache
		/// update is registered on the mapped model before the future is returned.
		/// </summary>
		public Future<PaymentResponseModel> VerifyReceiptData (string receiptData)
		{
			var future = paymentCall.PaymentAppleVerify (receiptData).Call ()
				.Map ((PaymentAppleVerifyResponseInfo res) => {
					return new PaymentResponseModel (res);
				});
			future.OnSuccess (onSuccess);
			return future; 
		}

		public Future<PaymentResponseModel> VerifySignature (string purchaseData, string signature)
		{
			var future = paymentCall.PaymentGoogleVerify (purchaseData, signature).Call ()
				.Map ((PaymentGoogleVerifyResponseInfo res) => {
					return new PaymentResponseModel (res);
				});
			future.OnSuccess (onSuccess);
			return future;
		}

		public Future<PaymentResponseModel> PurchaseDirectly (string platformItemId)
		{
			var future = paymentCall.PurchaseDirectly (platformItemId).Call ()
				.Map ((PurchaseDirectlyResponseInfo res) => {
					return new PaymentResponseModel (res);
				});
			future.OnSuccess (onSuccess);
			return future;
		}

		/// <summary>
		/// Shared success handler for the three model-returning methods; it runs only on success,
		/// so a failed request leaves the cache untouched.
		/// </summary>
		protected void onSuccess (PaymentResponseModel r)
		{
			r.UpdateCache ();
		}
	}
}
