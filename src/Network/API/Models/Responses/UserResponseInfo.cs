/*
 * Wraps a single UserInfo sent by the server. It has no cache update and only carries the data and
 * its debug string.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("UserResponseInfo")]
	public class UserResponseInfo : ResponseInfoBase
	{
		public UserInfo userInfo;

		public UserResponseInfo() {}

		public UserResponseInfo(
			UserInfo userInfo
		)
		{
			this.userInfo = userInfo;
		}

		public override string ToString()
		{
			var item = "UserResponseInfo"
				+ " ( "
				+ "userInfo: " + userInfo
				+ ")";
			return item;
		}
	}
}
