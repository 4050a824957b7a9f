namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The Google account linked to this user; it touches no cache.
	/// </summary>
	[InfoType("LinkedGoogleAccountResponseInfo")]
	public class LinkedGoogleAccountResponseInfo : ResponseInfoBase
	{
		public VerifyGoogleAccountInfo result;

		public LinkedGoogleAccountResponseInfo() {}

		public LinkedGoogleAccountResponseInfo(
			VerifyGoogleAccountInfo result
		)
		{
			this.result = result;
		}

		public override string ToString()
		{
			var item = "LinkedGoogleAccountResponseInfo"
				+ " ( "
				+ "result: " + result
				+ ")";
			return item;
		}
	}
}
