/*
 * Wraps one UserInfo; unlike ModifyNameResponseInfo it carries no IUserInfoUpdatable marker and
 * has no UpdateCache.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Another player's profile; it touches no cache.
	/// </summary>
	[InfoType("GetUserResponseInfo")]
	public class GetUserResponseInfo : ResponseInfoBase
	{
		public UserInfo userInfo;

		public GetUserResponseInfo() {}

		public GetUserResponseInfo(
			UserInfo userInfo
		)
		{
			this.userInfo = userInfo;
		}

		public override string ToString()
		{
			var item = "GetUserResponseInfo"
				+ " ( "
				+ "userInfo: " + userInfo
				+ ")";
			return item;
		}
	}
}
