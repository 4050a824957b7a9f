/*
 * Routes owned-card updates from IOwnedCardUpdatable objects to OwnedCardsCache through an
 * internal accessor interface that the cache implements.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class OwnedCardUpdatableExtension
	{
		/// <summary>
		/// The call is skipped when the receiver or the card is null.
		/// </summary>
		public static void UpdateOwnedCardCache(this IOwnedCardUpdatable obj, OwnedCardInfo info)
		{
			if (obj == null || info == null)
			{
				return;
			}
			var cache = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(info);
		}

		/// <summary>
		/// Each card is applied by its own Overwrite call in list order, with the singleton looked
		/// up again for every card.
		/// </summary>
		public static void UpdateOwnedCardCache(this IOwnedCardUpdatable obj, List<OwnedCardInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			foreach (var info in infos)
			{
				var cache = BaseCache<OwnedCardsCache, OwnedCardsResponseInfo>.Instance as IUpdateAccessor;
				cache.Overwrite(info);
			}
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(OwnedCardInfo ownedTileInfo);
		}
	}
}
