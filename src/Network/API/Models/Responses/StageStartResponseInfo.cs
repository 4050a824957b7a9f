namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The id of the stage play, sent back when the stage finishes.
	/// </summary>
	[InfoType("StageStartResponseInfo")]
	public class StageStartResponseInfo : ResponseInfoBase
	{
		public long statusId;

		public StageStartResponseInfo() {}

		public StageStartResponseInfo(
			long statusId
		)
		{
			this.statusId = statusId;
		}

		public override string ToString()
		{
			var item = "StageStartResponseInfo"
				+ " ( "
				+ "statusId: " + statusId
				+ ")";
			return item;
		}
	}
}
