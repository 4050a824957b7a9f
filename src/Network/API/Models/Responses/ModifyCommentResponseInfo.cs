using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The profile after a comment change; UserManager writes it to the user info cache.
	/// </summary>
	[InfoType("ModifyCommentResponseInfo")]
	public class ModifyCommentResponseInfo : ResponseInfoBase, IUserInfoUpdatable
	{
		public UserInfo userInfo;

		public ModifyCommentResponseInfo() {}

		public ModifyCommentResponseInfo(
			UserInfo userInfo
		)
		{
			this.userInfo = userInfo;
		}

		public override string ToString()
		{
			var item = "ModifyCommentResponseInfo"
				+ " ( "
				+ "userInfo: " + userInfo
				+ ")";
			return item;
		}
	}
}
