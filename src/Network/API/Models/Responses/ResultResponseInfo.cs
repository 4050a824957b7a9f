/*
 * Carries the outcome of a versus battle, and UpdateCache writes the reward, captains and event
 * records into the client caches. result, addedExp and addedRate are only carried and printed
 * here.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The outcome of a versus battle: result type, experience, rate, rewards, event points and the captains after it.
	/// </summary>
	[InfoType("ResultResponseInfo")]
	public class ResultResponseInfo : ResponseInfoBase, IOwnedCardUpdatable, IUserTreasureUpdatable
	{
		public int result;
		public int addedExp;
		public int addedRate;
		public BattleRewardInfo reward;
		public List<BattleEventRecordInfo> eventPoints;
		public List<OwnedCardInfo> captains;

		public ResultResponseInfo() {}

		public ResultResponseInfo(
			int result,
			int addedExp,
			int addedRate,
			BattleRewardInfo reward,
			List<BattleEventRecordInfo> eventPoints,
			List<OwnedCardInfo> captains
		)
		{
			this.result = result;
			this.addedExp = addedExp;
			this.addedRate = addedRate;
			this.reward = reward;
			this.eventPoints = eventPoints;
			this.captains = captains;
		}

		public override string ToString()
		{
			var item = "ResultResponseInfo"
				+ " ( "
				+ "result: " + result
				+ ", addedExp: " + addedExp
				+ ", addedRate: " + addedRate
				+ ", reward: " + reward
				+ ", eventPoints: " + eventPoints
				+ ", captains: " + captains
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			// reward is dereferenced without a check, so it must be present. It writes its own
			// parts before the captains are cached.
			reward.UpdateCache();
			this.UpdateOwnedCardCache(captains);
			// Event points may be absent, and then the battle event records cache is left as it
			// was.
			if (eventPoints != null)
			{
				this.UpdateBattleEventRecordsCache(eventPoints);
			}
		}
	}
}
