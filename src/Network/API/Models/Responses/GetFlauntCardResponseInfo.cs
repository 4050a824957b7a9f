/*
 * Holds another player's favourite cards as FlauntCardInfo entries; it has no UpdateCache, so
 * nothing here changes the local caches.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Another player's favourite (flaunt) cards.
	/// </summary>
	[InfoType("GetFlauntCardResponseInfo")]
	public class GetFlauntCardResponseInfo : ResponseInfoBase
	{
		public List<FlauntCardInfo> flauntCards;

		public GetFlauntCardResponseInfo() {}

		public GetFlauntCardResponseInfo(
			List<FlauntCardInfo> flauntCards
		)
		{
			this.flauntCards = flauntCards;
		}

		/// <summary>
		/// flauntCards prints as the list's type name, not its entries.
		/// </summary>
		public override string ToString()
		{
			var item = "GetFlauntCardResponseInfo"
				+ " ( "
				+ "flauntCards: " + flauntCards
				+ ")";
			return item;
		}
	}
}
