/*
 * Has no fields, so a reply to an operation carries no data; ToString yields the bare type label.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("OperationResponseInfo")]
	public class OperationResponseInfo : ResponseInfoBase
	{
		public OperationResponseInfo() {}

		public override string ToString()
		{
			var item = "OperationResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
