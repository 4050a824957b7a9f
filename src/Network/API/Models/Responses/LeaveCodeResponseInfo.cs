/*
 * Has no fields, so a reply to leaving a room carries no data; ToString yields the bare type
 * label.
 */
namespace Belretec.Network.API.Models.Responses
{


	[InfoType("LeaveCodeResponseInfo")]
	public class LeaveCodeResponseInfo : ResponseInfoBase
	{
		public LeaveCodeResponseInfo() {}

		public override string ToString()
		{
			var item = "LeaveCodeResponseInfo"
				+ " ( "
				+ ")";
			return item;
		}
	}
}
