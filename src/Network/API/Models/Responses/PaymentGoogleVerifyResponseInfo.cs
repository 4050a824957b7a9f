/*
 * Carries the three parts of the verify answer: the player status, the payment result and the
 * items. It has no cache step of its own.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The outcome of a Google Play purchase check; PaymentResponseModel applies it.
	/// </summary>
	[InfoType("PaymentGoogleVerifyResponseInfo")]
	public class PaymentGoogleVerifyResponseInfo : ResponseInfoBase
	{
		public UserStatusInfo userStatus;
		public PaymentResultInfo result;
		public List<PaymentItemInfo> items;

		public PaymentGoogleVerifyResponseInfo() {}

		/// <summary>
		/// Copies the three references as given. None of them is checked for null.
		/// </summary>
		public PaymentGoogleVerifyResponseInfo(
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
			// Null fields concatenate as empty text, and items shows only the list type name.
			var item = "PaymentGoogleVerifyResponseInfo"
				+ " ( "
				+ "userStatus: " + userStatus
				+ ", result: " + result
				+ ", items: " + items
				+ ")";
			return item;
		}
	}
}
