/*
 * Offers extension methods on IOwnedTileUpdatable that feed tile data into OwnedTilesCache as
 * whole tile infos, append infos or position infos. Each method ignores a null receiver and
 * forwards to a matching method on the internal IUpdateAccessor. Unlike the other bridges here,
 * the list overloads pass the whole list in one call instead of looping. That leaves per-element
 * handling, and any event raising, to the cache.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class OwnedTileUpdatableExtension
	{
		/// <summary>
		/// A null tile info is dropped before it reaches the cache.
		/// </summary>
		public static void UpdateOwnedTileCache(this IOwnedTileUpdatable obj, OwnedTileInfo info)
		{
			if (obj == null || info == null)
			{
				return;
			}
			var cache = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance as IUpdateAccessor;
			cache.OverwriteOwnedTileInfo(info);
		}

		/// <summary>
		/// The list goes to the cache unchanged, in a single call.
		/// </summary>
		public static void UpdateOwnedTileCache(this IOwnedTileUpdatable obj, List<OwnedTileInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			var cache = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance as IUpdateAccessor;
			cache.OverwriteOwnedTileInfos(infos);
		}

		/// <summary>
		/// Null handling matches the tile info overload, but the data goes to the append-specific
		/// overwrite.
		/// </summary>
		public static void UpdateOwnedTileCache(this IOwnedTileUpdatable obj, OwnedTileAppendInfo info)
		{
			if (obj == null || info == null)
			{
				return;
			}
			var cache = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance as IUpdateAccessor;
			cache.OverwriteOwnedTileAppendInfo(info);
		}

		public static void UpdateOwnedTileCache(this IOwnedTileUpdatable obj, List<OwnedTileAppendInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			var cache = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance as IUpdateAccessor;
			cache.OverwriteOwnedTileAppendInfos(infos);
		}

		/// <summary>
		/// Position updates exist only in list form.
		/// </summary>
		public static void UpdateOwnedTilePositionCache(this IOwnedTileUpdatable obj, List<OwnedTilePositionInfo> infos)
		{
			if (obj == null)
			{
				return;
			}
			var cache = BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>.Instance as IUpdateAccessor;
			cache.OverwriteOwnedTilePositionInfos(infos);
		}

		/// <summary>
		/// There is one entry point per update kind. Because the interface is internal, code in
		/// other assemblies cannot call these overwrites.
		/// </summary>
		internal interface IUpdateAccessor
		{
			void OverwriteOwnedTileInfo(OwnedTileInfo ownedTileInfo);
			void OverwriteOwnedTileAppendInfo(OwnedTileAppendInfo ownedTileAppendInfo);
			void OverwriteOwnedTileInfos(List<OwnedTileInfo> ownedTileInfos);
			void OverwriteOwnedTilePositionInfos(List<OwnedTilePositionInfo> positionInfos);
			void OverwriteOwnedTileAppendInfos(List<OwnedTileAppendInfo> ownedTileAppendInfos);
		}
	}
}
