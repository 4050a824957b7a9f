/*
 * Wraps one UserStatusInfo from the server and declares IUserStatusUpdatable. Unlike
 * UseResponseInfo, it defines no update method of its own; it only stores the value and formats
 * it.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("UserStatusResponseInfo")]
	public class UserStatusResponseInfo : ResponseInfoBase, IUserStatusUpdatable
	{
		public UserStatusInfo userStatusInfo;

		public UserStatusResponseInfo() {}

		public UserStatusResponseInfo(
			UserStatusInfo userStatusInfo
		)
		{
			this.userStatusInfo = userStatusInfo;
		}

		public override string ToString()
		{
			var item = "UserStatusResponseInfo"
				+ " ( "
				+ "userStatusInfo: " + userStatusInfo
				+ ")";
			return item;
		}
	}
}
