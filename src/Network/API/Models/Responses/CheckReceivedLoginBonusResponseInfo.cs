/*
 * Carries the server's answer on whether today's login bonus was taken; the parameterless
 * constructor leaves received false, and ToString prints the flag as True or False.
 */
namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Whether today's login bonus has already been received.
	/// </summary>
	[InfoType("CheckReceivedLoginBonusResponseInfo")]
	public class CheckReceivedLoginBonusResponseInfo : ResponseInfoBase
	{
		public bool received;

		public CheckReceivedLoginBonusResponseInfo() {}

		public CheckReceivedLoginBonusResponseInfo(
			bool received
		)
		{
			this.received = received;
		}

		public override string ToString()
		{
			var item = "CheckReceivedLoginBonusResponseInfo"
				+ " ( "
				+ "received: " + received
				+ ")";
			return item;
		}
	}
}
