/*
 * Carries the present box, the rewards received and the resulting treasure after presents are
 * received. UpdateCache spreads the rewards into the card, encyclopedia, tile and treasure caches.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The present box after presents are received, what they gave and the player's treasure after them.
	/// </summary>
	[InfoType("ReceiveResponseInfo")]
	public class ReceiveResponseInfo : ResponseInfoBase, IOwnedCardUpdatable, IOwnedTileUpdatable, IUserTreasureUpdatable
	{
		public List<PresentBoxInfo> presentBoxList;
		public List<RewardTreasureInfo> treasureInfos;
		public UserTreasureInfo userTreasure;

		public ReceiveResponseInfo() {}

		public ReceiveResponseInfo(
			List<PresentBoxInfo> presentBoxList,
			List<RewardTreasureInfo> treasureInfos,
			UserTreasureInfo userTreasure
		)
		{
			this.presentBoxList = presentBoxList;
			this.treasureInfos = treasureInfos;
			this.userTreasure = userTreasure;
		}

		public override string ToString()
		{
			var item = "ReceiveResponseInfo"
				+ " ( "
				+ "presentBoxList: " + presentBoxList
				+ ", treasureInfos: " + treasureInfos
				+ ", userTreasure: " + userTreasure
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			// Each reward carries a card, a tile or neither, and only the non-null ones are kept.
			// For example, with one card, one tile and one gold reward, the card list has one
			// entry and the tile list has one. treasureInfos must not be null, or Where throws.
			var ownedCardInfos = treasureInfos.Where(t => t.ownedCardInfo != null).Select(t => t.ownedCardInfo).ToList();
			var ownedTileInfos = treasureInfos.Where(t => t.ownedTileAppendInfo != null).Select(t => t.ownedTileAppendInfo).ToList();
			this.UpdateOwnedCardCache(ownedCardInfos);
			// The encyclopedia is given the ids of the same cards.
			this.UpdateEncyclopediaCache(ownedCardInfos.ConvertAll(info => info.cardId));
			this.UpdateOwnedTileCache(ownedTileInfos);
			this.UpdateUserTreasureCache(userTreasure);
		}
	}
}
