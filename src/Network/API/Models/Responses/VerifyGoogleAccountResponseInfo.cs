/*
 * Wraps the server's result for verifying a Google account in one field. ToString prints that
 * result through its own ToString, or as empty text when the field is null.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("VerifyGoogleAccountResponseInfo")]
	public class VerifyGoogleAccountResponseInfo : ResponseInfoBase
	{
		public VerifyGoogleAccountInfo result;

		public VerifyGoogleAccountResponseInfo() {}

		public VerifyGoogleAccountResponseInfo(
			VerifyGoogleAccountInfo result
		)
		{
			this.result = result;
		}

		public override string ToString()
		{
			var item = "VerifyGoogleAccountResponseInfo"
				+ " ( "
				+ "result: " + result
				+ ")";
			return item;
		}
	}
}
