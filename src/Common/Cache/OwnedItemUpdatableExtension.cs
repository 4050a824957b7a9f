/*
 * Routes owned-item updates from IOwnedItemUpdatable objects to OwnedItemsCache through the
 * internal accessor that the cache implements.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class OwnedItemUpdatableExtension
	{
		/// <summary>
		/// The call is skipped when the receiver or the item is null.
		/// </summary>
		public static void UpdateOwnedItemCache(this IOwnedItemUpdatable obj, OwnedItemInfo info)
		{
			if (obj == null || info == null)
			{
				return;
			}
			var cache = BaseCache<OwnedItemsCache, OwnedItemsResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(info);
		}

		/// <summary>
		/// Each item goes through a separate Overwrite call, so OwnedItemsCache raises OnOverwrite
		/// once per element.
		/// </summary>
		public static void UpdateOwnedItemCache(this IOwnedItemUpdatable obj, List<OwnedItemInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			foreach (var info in infos)
			{
				var cache = BaseCache<OwnedItemsCache, OwnedItemsResponseInfo>.Instance as IUpdateAccessor;
				cache.Overwrite(info);
			}
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(OwnedItemInfo newItemInfo);
		}
	}
}
