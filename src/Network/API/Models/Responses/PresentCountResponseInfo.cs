/*
 * Carries the server's count of presents in the box. When built with the parameterless
 * constructor, count stays zero until it is set.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The number of presents in the box.
	/// </summary>
	[InfoType("PresentCountResponseInfo")]
	public class PresentCountResponseInfo : ResponseInfoBase
	{
		public int count;

		public PresentCountResponseInfo() {}

		public PresentCountResponseInfo(
			int count
		)
		{
			this.count = count;
		}

		public override string ToString()
		{
			// count prints as its decimal value.
			var item = "PresentCountResponseInfo"
				+ " ( "
				+ "count: " + count
				+ ")";
			return item;
		}
	}
}
