/*
 * Routes gacha status updates from IGachaStatusUpdatable objects into GachaStatusesCache through
 * the internal accessor, which replaces the entry for each gacha id.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class GachaStatusUpdatableExtension
	{
		/// <summary>
		/// The call is ignored when the receiver or the status is null.
		/// </summary>
		public static void UpdateGachaStatusCache(this IGachaStatusUpdatable obj, GachaStatusInfo info)
		{
			if (obj == null || info == null)
			{
				return;
			}
			var cache = BaseCache<GachaStatusesCache, GachaStatusesResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(info);
		}

		/// <summary>
		/// Each status gets its own Overwrite call, so the cache's OnOverwrite event fires once per
		/// element. Unlike the single-item overload, this one does not filter out null elements.
		/// </summary>
		public static void UpdateGachaStatusCache(this IGachaStatusUpdatable obj, List<GachaStatusInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			foreach (var info in infos)
			{
				var cache = BaseCache<GachaStatusesCache, GachaStatusesResponseInfo>.Instance as IUpdateAccessor;
				cache.Overwrite(info);
			}
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(GachaStatusInfo newStatusInfo);
		}
	}
}
