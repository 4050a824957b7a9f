/*
 * An empty answer to a stage cancel. ToString prints the type name and empty parentheses.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("StageCancelResponseInfo")]
	public class StageCancelResponseInfo : ResponseInfoBase
	{
		public StageCancelResponseInfo() {}

		public override string ToString()
		{
			var item = "StageCancelResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
