/*
 * Reports one result of a shop transaction: a treasureType with quantity and count, plus an
 * optional card, tile or item detail. It carries the same detail fields as ShopProductInfo but has
 * no id or price. count is kept as a separate field from quantity, and this class does not combine
 * them.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopResultInfo")]
	public class ShopResultInfo : InfoBase
	{
		public int treasureType;
		public int quantity;
		public int count;
		public ShopResultCardInfo cardInfo;
		public ShopResultTileInfo tileInfo;
		public ShopResultItemInfo itemInfo;

		public ShopResultInfo() {}

		public ShopResultInfo(
			int treasureType,
			int quantity,
			int count,
			ShopResultCardInfo cardInfo,
			ShopResultTileInfo tileInfo,
			ShopResultItemInfo itemInfo
		)
		{
			this.treasureType = treasureType;
			this.quantity = quantity;
			this.count = count;
			this.cardInfo = cardInfo;
			this.tileInfo = tileInfo;
			this.itemInfo = itemInfo;
		}

		public override string ToString()
		{
			var item = "ShopResultInfo"
				+ " ( "
				+ "treasureType: " + treasureType
				+ ", quantity: " + quantity
				+ ", count: " + count
				+ ", cardInfo: " + cardInfo
				+ ", tileInfo: " + tileInfo
				+ ", itemInfo: " + itemInfo
				+ ")";
			return item;
		}
	}
}
