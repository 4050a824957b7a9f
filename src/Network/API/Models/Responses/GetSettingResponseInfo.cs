/*
 * Wraps the server's SettingInfo; with the parameterless constructor setting stays null and
 * ToString prints an empty value after the label.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The notification settings kept on the server.
	/// </summary>
	[InfoType("GetSettingResponseInfo")]
	public class GetSettingResponseInfo : ResponseInfoBase
	{
		public SettingInfo setting;

		public GetSettingResponseInfo() {}

		public GetSettingResponseInfo(
			SettingInfo setting
		)
		{
			this.setting = setting;
		}

		public override string ToString()
		{
			var item = "GetSettingResponseInfo"
				+ " ( "
				+ "setting: " + setting
				+ ")";
			return item;
		}
	}
}
