/*
 * An empty answer to a log upload. It carries nothing and caches nothing.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("SendLogResponseInfo")]
	public class SendLogResponseInfo : ResponseInfoBase
	{
		public SendLogResponseInfo() {}

		public override string ToString()
		{
			var item = "SendLogResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
