/*
 * Carries the player status, payment result and bought items of a direct purchase. It has the same
 * three fields as the Google verify answer and does no caching itself.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The outcome of a purchase made without a store; PaymentResponseModel applies it.
	/// </summary>
	[InfoType("PurchaseDirectlyResponseInfo")]
	public class PurchaseDirectlyResponseInfo : ResponseInfoBase
	{
		public UserStatusInfo userStatus;
		public PaymentResultInfo result;
		public List<PaymentItemInfo> items;

		public PurchaseDirectlyResponseInfo() {}

		public PurchaseDirectlyResponseInfo(
			UserStatusInfo userStatus,
			PaymentResultInfo result,
			List<PaymentItemInfo> items
		)
		{
			this.userStatus = userStatus;
			this.result = result;
			this.items = items;
		}

		public override string ToString()
		{
			// Null fields add empty text, and items shows only the list type name.
			var item = "PurchaseDirectlyResponseInfo"
				+ " ( "
				+ "userStatus: " + userStatus
				+ ", result: " + result
				+ ", items: " + items
				+ ")";
			return item;
		}
	}
}
