/*
 * Lets IOwnedCardUpdatable objects push card ids into EncyclopediaCache through an internal
 * accessor interface, with one Overwrite call per id.
 */
using System.Collections.Generic;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class EncyclopediaUpdatableExtension
	{
		public static void UpdateEncyclopediaCache(this IOwnedCardUpdatable obj, long cardId)
		{
			if (obj == null) return;

			var cache = BaseCache<EncyclopediaCache, EncyclopediaResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(cardId);
		}

		/// <summary>
		/// Ids are applied one at a time in list order, and the singleton is looked up on each
		/// pass. A null receiver skips everything, and an empty list changes nothing.
		/// </summary>
		public static void UpdateEncyclopediaCache(this IOwnedCardUpdatable obj, List<long> cardIds)
		{
			if (obj == null) return;

			foreach (var cardId in cardIds)
			{
				var cache = BaseCache<EncyclopediaCache, EncyclopediaResponseInfo>.Instance as IUpdateAccessor;
				cache.Overwrite(cardId);
			}
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(long cardId);
		}
	}
}
