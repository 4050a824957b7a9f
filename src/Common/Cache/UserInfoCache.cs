/*
 * Holds the user response from the user API as a single-value cache. The extension can replace the
 * UserInfo inside it in place, and OnOverwrite is raised afterwards.
 */
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public class UserInfoCache : BaseCache<UserInfoCache, UserResponseInfo>, UserInfoUpdatableExtension.IUpdateAccessor
	{
		public delegate void OverwriteEventHandler();

		public event OverwriteEventHandler OnOverwrite;

		public override Future<UserResponseInfo> GetAPI()
		{
			return NetworkMaster.Instance.UserManager.UserInfo();
		}

		protected override RequestInfoBase<UserResponseInfo> MakeRequestInfo()
		{
			return NetworkMaster.Instance.UserManager.makeUserRequestInfo();
		}

		void UserInfoUpdatableExtension.IUpdateAccessor.Overwrite(UserInfo userInfo)
		{
			Overwrite(userInfo);
		}

		/// <summary>
		/// This writes into the response already held in info, so it relies on the extension method
		/// having checked IsInvalid first. No AfterUpdate call follows, only the OnOverwrite event.
		/// </summary>
		private void Overwrite(UserInfo userInfo)
		{
			info.userInfo = userInfo;
			if (OnOverwrite != null)
			{
				OnOverwrite();
			}
		}

		/// <summary>
		/// When nothing is loaded, this falls back to a new default UserInfo instead of returning
		/// null.
		/// </summary>
		public UserInfo GetUserInfo()
		{
			Option<UserResponseInfo> userResponseInfo = SafeGet();
			if (userResponseInfo.IsEmpty)
			{
				return new UserInfo();
			}
			UserResponseInfo userResponseInfoValue = userResponseInfo.Get();
			return userResponseInfoValue.userInfo;
		}
	}
}
