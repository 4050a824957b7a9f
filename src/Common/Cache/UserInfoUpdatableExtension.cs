/*
 * Lets IUserInfoUpdatable objects replace the cached UserInfo through UserInfoCache's internal
 * accessor.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class UserInfoUpdatableExtension
	{
		/// <summary>
		/// A null receiver is ignored. While the cache is unloaded, the update is dropped with a
		/// warning, because the cache's Overwrite writes into an existing response.
		/// </summary>
		public static void UpdateUserInfoCache(this IUserInfoUpdatable self, UserInfo userInfo)
		{
			if (self == null)
			{
				return;
			}
			if (BaseCache<UserInfoCache, UserResponseInfo>.Instance.IsInvalid())
			{
				Debug.LogWarning("UserInfoCache not loaded");
				return;
			}
			var cache = BaseCache<UserInfoCache, UserResponseInfo>.Instance as IUpdateAccessor;
			cache.Overwrite(userInfo);
		}

		internal interface IUpdateAccessor
		{
			void Overwrite(UserInfo userInfo);
		}
	}
}
