/*
 * Carries one user's settings, keyed by userId: the operatorNotification flag. The parameterless
 * constructor leaves userId at 0 and the flag false.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("SettingInfo")]
	public class SettingInfo : InfoBase
	{
		public long userId;
		public bool operatorNotification;

		public SettingInfo() {}

		public SettingInfo(
			long userId,
			bool operatorNotification
		)
		{
			this.userId = userId;
			this.operatorNotification = operatorNotification;
		}

		public override string ToString()
		{
			var item = "SettingInfo"
				+ " ( "
				+ "userId: " + userId
				+ ", operatorNotification: " + operatorNotification
				+ ")";
			return item;
		}
	}
}
