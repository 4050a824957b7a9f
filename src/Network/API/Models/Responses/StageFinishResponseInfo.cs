/*
 * Carries the experience, rewards and captains of a finished stage. UpdateCache writes the rewards
 * and captains into the client caches, while addedExp and isFirstClear are only carried.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The outcome of a finished stage: experience, rewards (firstReward only on the first clear) and the captains after it.
	/// </summary>
	[InfoType("StageFinishResponseInfo")]
	public class StageFinishResponseInfo : ResponseInfoBase, IOwnedCardUpdatable
	{
		public int addedExp;
		public StageRewardInfo reward;
		public StageRewardInfo firstReward;
		/// <summary>
		/// UpdateCache never reads isFirstClear. The null check on firstReward alone decides
		/// whether that reward is cached.
		/// </summary>
		public bool isFirstClear;
		public List<OwnedCardInfo> captains;

		public StageFinishResponseInfo() {}

		public StageFinishResponseInfo(
			int addedExp,
			StageRewardInfo reward,
			StageRewardInfo firstReward,
			bool isFirstClear,
			List<OwnedCardInfo> captains
		)
		{
			this.addedExp = addedExp;
			this.reward = reward;
			this.firstReward = firstReward;
			this.isFirstClear = isFirstClear;
			this.captains = captains;
		}

		public override string ToString()
		{
			var item = "StageFinishResponseInfo"
				+ " ( "
				+ "addedExp: " + addedExp
				+ ", reward: " + reward
				+ ", firstReward: " + firstReward
				+ ", isFirstClear: " + isFirstClear
				+ ", captains: " + captains
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			// reward is required. firstReward is cached only when present, so a response without
			// one skips it. Rewards are written before the captains.
			reward.UpdateCache();
			if (firstReward != null)
			{
				firstReward.UpdateCache();
			}
			this.UpdateOwnedCardCache(captains);
		}
	}
}
