/*
 * Holds the card after a limit break and, through the IOwnedCardUpdatable extension, writes it
 * into the owned-card cache.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The card after its limit break.
	/// </summary>
	[InfoType("LimitBreakResponseInfo")]
	public class LimitBreakResponseInfo : ResponseInfoBase, IOwnedCardUpdatable
	{
		public OwnedCardInfo newOwnedCardInfo;

		public LimitBreakResponseInfo() {}

		public LimitBreakResponseInfo(
			OwnedCardInfo newOwnedCardInfo
		)
		{
			this.newOwnedCardInfo = newOwnedCardInfo;
		}

		public override string ToString()
		{
			var item = "LimitBreakResponseInfo"
				+ " ( "
				+ "newOwnedCardInfo: " + newOwnedCardInfo
				+ ")";
			return item;
		}

		/// <summary>
		/// Refreshes only the owned-card entry; unlike EvolutionResponseInfo it adds no
		/// encyclopedia id.
		/// </summary>
		public void UpdateCache()
		{
			this.UpdateOwnedCardCache(newOwnedCardInfo);
		}
	}
}
