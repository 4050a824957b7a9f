/*
 * Forwards treasure updates from IUserTreasureUpdatable objects to UserStatusCache, the same cache
 * that takes user status updates, through this class's own accessor interface.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class UserTreasureUpdatableExtension
	{
		/// <summary>
		/// Ignores a null receiver, and warns and drops the update while UserStatusCache is
		/// unloaded. The treasure data is applied only when that cache already holds a response.
		/// </summary>
		public static void UpdateUserTreasureCache(this IUserTreasureUpdatable obj, UserTreasureInfo info)
		{
			if (obj == null)
			{
				return;
			}
			if (BaseCache<UserStatusCache, UserStatusResponseInfo>.Instance.IsInvalid())
			{
				Debug.LogWarning("UserStatusCache not loaded.");
				return;
			}
			var cache = BaseCache<UserStatusCache, UserStatusResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(info);
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(UserTreasureInfo userTreasureInfo);
		}
	}
}
