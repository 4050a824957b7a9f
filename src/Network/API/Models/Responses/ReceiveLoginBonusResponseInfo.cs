namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Today's login bonus: the day in the sequence and the present sent to the box.
	/// </summary>
	[InfoType("ReceiveLoginBonusResponseInfo")]
	public class ReceiveLoginBonusResponseInfo : ResponseInfoBase
	{
		public int day;
		public PresentBoxInfo presentBox;

		public ReceiveLoginBonusResponseInfo() {}

		public ReceiveLoginBonusResponseInfo(
			int day,
			PresentBoxInfo presentBox
		)
		{
			this.day = day;
			this.presentBox = presentBox;
		}

		public override string ToString()
		{
			var item = "ReceiveLoginBonusResponseInfo"
				+ " ( "
				+ "day: " + day
				+ ", presentBox: " + presentBox
				+ ")";
			return item;
		}
	}
}
