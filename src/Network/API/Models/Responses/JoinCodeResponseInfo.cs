namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The battle of the room joined and its random seed.
	/// </summary>
	[InfoType("JoinCodeResponseInfo")]
	public class JoinCodeResponseInfo : ResponseInfoBase
	{
		public long battleId;
		public int seed;

		public JoinCodeResponseInfo() {}

		public JoinCodeResponseInfo(
			long battleId,
			int seed
		)
		{
			this.battleId = battleId;
			this.seed = seed;
		}

		public override string ToString()
		{
			var item = "JoinCodeResponseInfo"
				+ " ( "
				+ "battleId: " + battleId
				+ ", seed: " + seed
				+ ")";
			return item;
		}
	}
}
