/*
 * Wraps one DeckInfo; with the parameterless constructor deck stays null, and ToString then prints
 * nothing after the label, since concatenating null adds an empty string.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// One deck of the player.
	/// </summary>
	[InfoType("DeckResponseInfo")]
	public class DeckResponseInfo : ResponseInfoBase
	{
		public DeckInfo deck;

		public DeckResponseInfo() {}

		public DeckResponseInfo(
			DeckInfo deck
		)
		{
			this.deck = deck;
		}

		public override string ToString()
		{
			var item = "DeckResponseInfo"
				+ " ( "
				+ "deck: " + deck
				+ ")";
			return item;
		}
	}
}
