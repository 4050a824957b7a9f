namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The profile after the favourite deck is renamed; UserManager replaces the user info cache with it.
	/// </summary>
	[InfoType("ModifyFlauntDeckNameResponseInfo")]
	public class ModifyFlauntDeckNameResponseInfo : ResponseInfoBase
	{
		public UserInfo userInfo;

		public ModifyFlauntDeckNameResponseInfo() {}

		public ModifyFlauntDeckNameResponseInfo(
			UserInfo userInfo
		)
		{
			this.userInfo = userInfo;
		}

		public override string ToString()
		{
			var item = "ModifyFlauntDeckNameResponseInfo"
				+ " ( "
				+ "userInfo: " + userInfo
				+ ")";
			return item;
		}
	}
}
