using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Ids of every card the player has ever owned.
	/// </summary>
	[InfoType("EncyclopediaResponseInfo")]
	public class EncyclopediaResponseInfo : ResponseInfoBase
	{
		public List<long> cardIds;

		public EncyclopediaResponseInfo() {}

		public EncyclopediaResponseInfo(
			List<long> cardIds
		)
		{
			this.cardIds = cardIds;
		}

		public override string ToString()
		{
			var item = "EncyclopediaResponseInfo"
				+ " ( "
				+ "cardIds: " + cardIds
				+ ")";
			return item;
		}
	}
}
