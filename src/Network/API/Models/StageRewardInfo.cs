/*
 * Holds the rewards from one stage. UpdateCache pushes the card and tile records among those
 * rewards into the client caches.
 */
using Belretec.Common.Cache;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Network.API.Models
{
	[InfoType("StageRewardInfo")]
	public class StageRewardInfo : InfoBase, IOwnedCardUpdatable, IOwnedTileUpdatable
	{
		public List<RewardTreasureInfo> treasureInfos;

		public StageRewardInfo() {}

		public StageRewardInfo(
			List<RewardTreasureInfo> treasureInfos
		)
		{
			this.treasureInfos = treasureInfos;
		}

		public override string ToString()
		{
			var item = "StageRewardInfo"
				+ " ( "
				+ "treasureInfos: " + treasureInfos
				+ ")";
			return item;
		}

		/// <summary>
		/// Skips entries without a card or tile record. Card records feed both the owned-card cache
		/// and, by cardId, the encyclopedia. For example, three rewards of which one has a card
		/// give one owned card and one encyclopedia id. A null treasureInfos makes Where throw
		/// ArgumentNullException.
		/// </summary>
		public void UpdateCache()
		{
			var ownedCardInfos = treasureInfos.Where(t => t.ownedCardInfo != null).Select(t => t.ownedCardInfo).ToList();
			var ownedTileInfos = treasureInfos.Where(t => t.ownedTileAppendInfo != null).Select(t => t.ownedTileAppendInfo).ToList();
			this.UpdateOwnedCardCache(ownedCardInfos);
			this.UpdateEncyclopediaCache(ownedCardInfos.ConvertAll(info => info.cardId));
			this.UpdateOwnedTileCache(ownedTileInfos);
		}
	}
}
