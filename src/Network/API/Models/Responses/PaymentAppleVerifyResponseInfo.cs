/*
 * Bundles the player status, the receipt outcome and a product list after an App Store check;
 * unlike BuyProductResponseInfo it implements no IUserStatusUpdatable marker and has no
 * UpdateCache.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The outcome of an App Store receipt check; PaymentResponseModel applies it.
	/// </summary>
	[InfoType("PaymentAppleVerifyResponseInfo")]
	public class PaymentAppleVerifyResponseInfo : ResponseInfoBase
	{
		public UserStatusInfo userStatus;
		public PaymentResultInfo result;
		/// <summary>
		/// Same entry type as PaymentAppleListResponseInfo.items.
		/// </summary>
		public List<PaymentItemInfo> items;

		public PaymentAppleVerifyResponseInfo() {}

		public PaymentAppleVerifyResponseInfo(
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
			var item = "PaymentAppleVerifyResponseInfo"
				+ " ( "
				+ "userStatus: " + userStatus
				+ ", result: " + result
				+ ", items: " + items
				+ ")";
			return item;
		}
	}
}
