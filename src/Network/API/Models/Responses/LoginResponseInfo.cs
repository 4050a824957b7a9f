namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The session key the client sends with every later request.
	/// </summary>
	[InfoType("LoginResponseInfo")]
	public class LoginResponseInfo : ResponseInfoBase
	{
		public string sessionKey;

		public LoginResponseInfo() {}

		public LoginResponseInfo(
			string sessionKey
		)
		{
			this.sessionKey = sessionKey;
		}

		public override string ToString()
		{
			var item = "LoginResponseInfo"
				+ " ( "
				+ "sessionKey: " + "***"
				+ ")";
			return item;
		}
	}
}
