/*
 * Lists the player's own favourite cards as DeckCardInfo, whereas GetFlauntCardResponseInfo uses
 * FlauntCardInfo for another player's.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player's own favourite (flaunt) deck.
	/// </summary>
	[InfoType("FlauntOwnedCardResponseInfo")]
	public class FlauntOwnedCardResponseInfo : ResponseInfoBase
	{
		public List<DeckCardInfo> cards;

		public FlauntOwnedCardResponseInfo() {}

		public FlauntOwnedCardResponseInfo(
			List<DeckCardInfo> cards
		)
		{
			this.cards = cards;
		}

		/// <summary>
		/// The list prints as its type name, not its cards, because List&lt;T&gt; keeps object's
		/// ToString.
		/// </summary>
		public override string ToString()
		{
			var item = "FlauntOwnedCardResponseInfo"
				+ " ( "
				+ "cards: " + cards
				+ ")";
			return item;
		}
	}
}
