using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The rewards of the received missions and the player's treasure after them; MissionManager applies both.
	/// </summary>
	[InfoType("MissionRewardReceivesResponseInfo")]
	public class MissionRewardReceivesResponseInfo : ResponseInfoBase, IOwnedCardUpdatable, IOwnedTileUpdatable, IUserTreasureUpdatable, IOwnedItemUpdatable
	{
		public MissionRewardInfo rewards;
		public UserTreasureInfo userTreasure;

		public MissionRewardReceivesResponseInfo() {}

		public MissionRewardReceivesResponseInfo(
			MissionRewardInfo rewards,
			UserTreasureInfo userTreasure
		)
		{
			this.rewards = rewards;
			this.userTreasure = userTreasure;
		}

		public override string ToString()
		{
			var item = "MissionRewardReceivesResponseInfo"
				+ " ( "
				+ "rewards: " + rewards
				+ ", userTreasure: " + userTreasure
				+ ")";
			return item;
		}
	}
}
