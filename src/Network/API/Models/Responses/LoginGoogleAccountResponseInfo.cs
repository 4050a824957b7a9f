/*
 * Carries the same four credential fields as CreateUserResponseInfo, for a Google login instead of
 * account creation; ToString masks the two secrets.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Credentials of the account linked to a Google account, with a new session key.
	/// </summary>
	[InfoType("LoginGoogleAccountResponseInfo")]
	public class LoginGoogleAccountResponseInfo : ResponseInfoBase
	{
		public long id;
		public string consumerKey;
		public string consumerSecret;
		public string sessionKey;

		public LoginGoogleAccountResponseInfo() {}

		public LoginGoogleAccountResponseInfo(
			long id,
			string consumerKey,
			string consumerSecret,
			string sessionKey
		)
		{
			this.id = id;
			this.consumerKey = consumerKey;
			this.consumerSecret = consumerSecret;
			this.sessionKey = sessionKey;
		}

		public override string ToString()
		{
			// consumerSecret and sessionKey print as *** so text built from this response never
			// shows them, while id and consumerKey print in full.
			var item = "LoginGoogleAccountResponseInfo"
				+ " ( "
				+ "id: " + id
				+ ", consumerKey: " + consumerKey
				+ ", consumerSecret: " + "***"
				+ ", sessionKey: " + "***"
				+ ")";
			return item;
		}
	}
}
