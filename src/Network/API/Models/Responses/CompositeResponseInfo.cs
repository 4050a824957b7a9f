/*
 * Holds the one card the server returns after composition; it implements no updatable marker and
 * has no UpdateCache, unlike EvolutionResponseInfo and LimitBreakResponseInfo, so reading it
 * changes no cache by itself.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The base card after composition; OwnedCardsCache.Composite applies it.
	/// </summary>
	[InfoType("CompositeResponseInfo")]
	public class CompositeResponseInfo : ResponseInfoBase
	{
		public OwnedCardInfo newOwnedCardInfo;

		public CompositeResponseInfo() {}

		public CompositeResponseInfo(
			OwnedCardInfo newOwnedCardInfo
		)
		{
			this.newOwnedCardInfo = newOwnedCardInfo;
		}

		public override string ToString()
		{
			var item = "CompositeResponseInfo"
				+ " ( "
				+ "newOwnedCardInfo: " + newOwnedCardInfo
				+ ")";
			return item;
		}
	}
}
