/*
 * Describes one treasure: its type, transactionType, quantity and an optional card, tile or item
 * detail. The Is properties compare treasureType with TreasureEnum members. The id getters read
 * the matching detail and give -1 when it is null. RewardTreasureInfo forwards to these members.
 */
using Belretec.Common.Storage;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Network.API.Models
{
	[InfoType("TreasureInfo")]
	public class TreasureInfo : InfoBase, ITreasureIconOwner, IQuantifiableTreasureIconOwner
	{
		public int treasureType;
		public int transactionType;
		public int quantity;
		public TreasureCardInfo cardDetail;
		public TreasureTileInfo tileDetail;
		public TreasureItemInfo itemDetail;

		public TreasureInfo() {}

		public TreasureInfo(
			int treasureType,
			int transactionType,
			int quantity,
			TreasureCardInfo cardDetail,
			TreasureTileInfo tileDetail,
			TreasureItemInfo itemDetail
		)
		{
			this.treasureType = treasureType;
			this.transactionType = transactionType;
			this.quantity = quantity;
			this.cardDetail = cardDetail;
			this.tileDetail = tileDetail;
			this.itemDetail = itemDetail;
		}

		public override string ToString()
		{
			var item = "TreasureInfo"
				+ " ( "
				+ "treasureType: " + treasureType
				+ ", transactionType: " + transactionType
				+ ", quantity: " + quantity
				+ ", cardDetail: " + cardDetail
				+ ", tileDetail: " + tileDetail
				+ ", itemDetail: " + itemDetail
				+ ")";
			return item;
		}

		/**********************/
		/* ITreasureIconOwner */
		/**********************/

		public bool IsCard {
			// Each flag tests treasureType against one TreasureEnum value. A type matching none of
			// them makes all six false, which RewardTreasureInfo.Rank turns into -1.
			get { return this.treasureType == (int)TreasureEnum.Card; }
		}

		public bool IsIsland {
			get { return this.treasureType == (int)TreasureEnum.Island; }
		}

		public bool IsItem {
			get { return this.treasureType == (int)TreasureEnum.Item; }
		}

		public bool IsRation {
			get { return this.treasureType == (int)TreasureEnum.Ration; }
		}

		public bool IsGold {
			get { return this.treasureType == (int)TreasureEnum.Gold; }
		}

		public bool IsGem {
			get { return this.treasureType == (int)TreasureEnum.Gem; }
		}

		public int TreasureType
		{
			get { return treasureType; }
		}

		public int TreasureItemType
		{
			// Reads only itemDetail, not treasureType, so a non-item treasure that carries an
			// itemDetail still reports its itemType. TreasureGainInfo, by contrast, checks the
			// type first.
			get { return itemDetail == null ? -1 : itemDetail.itemType; }
		}

		public long TreasureCardId
		{
			get { return cardDetail == null ? -1 : cardDetail.cardId; }
		}

		public long TreasureTileId
		{
			get { return tileDetail == null ? -1 : tileDetail.tileId; }
		}

		/****************************/
		/* IQuantifiableTreasureIconOwner */
		/****************************/

		public int? Quantity
		{
			// Always non-null, since quantity is a plain int.
			get { return this.quantity; }
		}
	}
}
