/*
 * Describes one shop product. It gives what the product grants (treasureType, quantity and a card,
 * tile or item detail), what it costs (priceTreasureType, priceQuantity, priceItemType) and
 * whether it is enabled. The detail objects are independent fields, and nothing here ties which
 * one is set to treasureType, so readers must check each for null.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopProductInfo")]
	public class ShopProductInfo : InfoBase
	{
		public long id;
		public int saleType;
		public int treasureType;
		public int quantity;
		public int priceTreasureType;
		public int priceQuantity;
		public int priceItemType;
		public bool enabled;
		/// <summary>
		/// These detail fields reuse the ShopResult types. Any of them may be null, and a null
		/// field prints as empty text in ToString.
		/// </summary>
		public ShopResultCardInfo cardInfo;
		public ShopResultTileInfo tileInfo;
		public ShopResultItemInfo itemInfo;

		public ShopProductInfo() {}

		public ShopProductInfo(
			long id,
			int saleType,
			int treasureType,
			int quantity,
			int priceTreasureType,
			int priceQuantity,
			int priceItemType,
			bool enabled,
			ShopResultCardInfo cardInfo,
			ShopResultTileInfo tileInfo,
			ShopResultItemInfo itemInfo
		)
		{
			this.id = id;
			this.saleType = saleType;
			this.treasureType = treasureType;
			this.quantity = quantity;
			this.priceTreasureType = priceTreasureType;
			this.priceQuantity = priceQuantity;
			this.priceItemType = priceItemType;
			this.enabled = enabled;
			this.cardInfo = cardInfo;
			this.tileInfo = tileInfo;
			this.itemInfo = itemInfo;
		}

		public override string ToString()
		{
			var item = "ShopProductInfo"
				+ " ( "
				+ "id: " + id
				+ ", saleType: " + saleType
				+ ", treasureType: " + treasureType
				+ ", quantity: " + quantity
				+ ", priceTreasureType: " + priceTreasureType
				+ ", priceQuantity: " + priceQuantity
				+ ", priceItemType: " + priceItemType
				+ ", enabled: " + enabled
				+ ", cardInfo: " + cardInfo
				+ ", tileInfo: " + tileInfo
				+ ", itemInfo: " + itemInfo
				+ ")";
			return item;
		}
	}
}
