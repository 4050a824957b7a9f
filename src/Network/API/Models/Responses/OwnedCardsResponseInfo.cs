/*
 * Holds the full list of owned cards; it has no UpdateCache, so reading it leaves the owned-cards
 * cache as it was.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Every card the player owns.
	/// </summary>
	[InfoType("OwnedCardsResponseInfo")]
	public class OwnedCardsResponseInfo : ResponseInfoBase
	{
		public List<OwnedCardInfo> cards;

		public OwnedCardsResponseInfo() {}

		public OwnedCardsResponseInfo(
			List<OwnedCardInfo> cards
		)
		{
			this.cards = cards;
		}

		public override string ToString()
		{
			var item = "OwnedCardsResponseInfo"
				+ " ( "
				+ "cards: " + cards
				+ ")";
			return item;
		}
	}
}
