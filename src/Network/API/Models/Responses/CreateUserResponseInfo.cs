namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Credentials of the account the server has just created, with the session key to use at once.
	/// </summary>
	[InfoType("CreateUserResponseInfo")]
	public class CreateUserResponseInfo : ResponseInfoBase
	{
		public long id;
		public string consumerKey;
		public string consumerSecret;
		public string sessionKey;

		public CreateUserResponseInfo() {}

		public CreateUserResponseInfo(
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
			var item = "CreateUserResponseInfo"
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
