/*
 * Forwards user status updates from IUserStatusUpdatable objects to UserStatusCache through an
 * internal accessor interface.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Common.Cache
{
	public static class UserStatusUpdatableExtension
	{
		/// <summary>
		/// Does nothing for a null receiver and drops the update with a warning while the status
		/// cache is unloaded. The info argument itself is not null-checked here.
		/// </summary>
		public static void UpdateUserStatusCache(this IUserStatusUpdatable obj, UserStatusInfo info)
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
			void Overwrite(UserStatusInfo userStatusInfo);
		}
	}
}
