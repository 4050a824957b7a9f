/*
 * Lets IUserTreasureUpdatable objects push a battle event record list into BattleEventRecordsCache
 * through the internal accessor that the cache implements.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class BattleEventRecordsUpdatableExtension
	{
		/// <summary>
		/// A null receiver makes this a no-op. The list goes to the cache unchecked, and the cache
		/// builds a new response from it if nothing is loaded.
		/// </summary>
		public static void UpdateBattleEventRecordsCache(this IUserTreasureUpdatable obj, List<BattleEventRecordInfo> info)
		{
			if (obj == null)
			{
				return;
			}
			var cache = BaseCache<BattleEventRecordsCache, BattleEventRecordsResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(info);
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(List<BattleEventRecordInfo> battleEventRecords);
		}
	}
}
