/*
 * Holds the App Store gem packs as PaymentItemInfo entries, the same type
 * PaymentAppleVerifyResponseInfo carries after a purchase; ToString shows only the list's type
 * name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The gem packs on sale in the App Store.
	/// </summary>
	[InfoType("PaymentAppleListResponseInfo")]
	public class PaymentAppleListResponseInfo : ResponseInfoBase
	{
		public List<PaymentItemInfo> items;

		public PaymentAppleListResponseInfo() {}

		public PaymentAppleListResponseInfo(
			List<PaymentItemInfo> items
		)
		{
			this.items = items;
		}

		public override string ToString()
		{
			var item = "PaymentAppleListResponseInfo"
				+ " ( "
				+ "items: " + items
				+ ")";
			return item;
		}
	}
}
