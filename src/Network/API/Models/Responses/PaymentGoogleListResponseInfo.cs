/*
 * Carries the Google Play payment items from the server response, with a text form of itself.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The gem packs on sale in Google Play.
	/// </summary>
	[InfoType("PaymentGoogleListResponseInfo")]
	public class PaymentGoogleListResponseInfo : ResponseInfoBase
	{
		public List<PaymentItemInfo> items;

		public PaymentGoogleListResponseInfo() {}

		public PaymentGoogleListResponseInfo(
			List<PaymentItemInfo> items
		)
		{
			this.items = items;
		}

		public override string ToString()
		{
			// A List prints its type name, not its items, and a null field prints as nothing.
			var item = "PaymentGoogleListResponseInfo"
				+ " ( "
				+ "items: " + items
				+ ")";
			return item;
		}
	}
}
