using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The card after evolution.
	/// </summary>
	[InfoType("EvolutionResponseInfo")]
	public class EvolutionResponseInfo : ResponseInfoBase, IOwnedCardUpdatable
	{
		public OwnedCardInfo newOwnedCardInfo;

		public EvolutionResponseInfo() {}

		public EvolutionResponseInfo(
			OwnedCardInfo newOwnedCardInfo
		)
		{
			this.newOwnedCardInfo = newOwnedCardInfo;
		}

		public override string ToString()
		{
			var item = "EvolutionResponseInfo"
				+ " ( "
				+ "newOwnedCardInfo: " + newOwnedCardInfo
				+ ")";
			return item;
		}

		/// <summary>
		/// The evolved card replaces the old one in the owned-cards cache, and its card id enters the
		/// encyclopedia.
		/// </summary>
		public void UpdateCache()
		{
			OwnedCardsCache.Instance.Evolution(this);
			this.UpdateEncyclopediaCache(newOwnedCardInfo.cardId);
		}
	}
}
