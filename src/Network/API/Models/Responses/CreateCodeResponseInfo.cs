namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The code of the room just made, for the opponent to join with.
	/// </summary>
	[InfoType("CreateCodeResponseInfo")]
	public class CreateCodeResponseInfo : ResponseInfoBase
	{
		public string roomCode;

		public CreateCodeResponseInfo() {}

		public CreateCodeResponseInfo(
			string roomCode
		)
		{
			this.roomCode = roomCode;
		}

		public override string ToString()
		{
			var item = "CreateCodeResponseInfo"
				+ " ( "
				+ "roomCode: " + roomCode
				+ ")";
			return item;
		}
	}
}
