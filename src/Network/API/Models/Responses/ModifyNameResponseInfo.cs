using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The profile after a name change; UserManager writes it to the user info cache.
	/// </summary>
	[InfoType("ModifyNameResponseInfo")]
	public class ModifyNameResponseInfo : ResponseInfoBase, IUserInfoUpdatable
	{
		public UserInfo userInfo;

		public ModifyNameResponseInfo() {}

		public ModifyNameResponseInfo(
			UserInfo userInfo
		)
		{
			this.userInfo = userInfo;
		}

		public override string ToString()
		{
			var item = "ModifyNameResponseInfo"
				+ " ( "
				+ "userInfo: " + userInfo
				+ ")";
			return item;
		}
	}
}
