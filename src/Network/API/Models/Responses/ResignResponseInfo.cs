/*
 * An empty answer to a resign request. ToString prints only the type name.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("ResignResponseInfo")]
	public class ResignResponseInfo : ResponseInfoBase
	{
		public ResignResponseInfo() {}

		public override string ToString()
		{
			var item = "ResignResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
