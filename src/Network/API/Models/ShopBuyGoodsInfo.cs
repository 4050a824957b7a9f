/*
 * Names a shop goods entry by shopGoodsId and gives how many to buy. Nothing here checks that
 * count is positive or that the id exists.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopBuyGoodsInfo")]
	public class ShopBuyGoodsInfo : InfoBase
	{
		public long shopGoodsId;
		public int count;

		public ShopBuyGoodsInfo() {}

		public ShopBuyGoodsInfo(
			long shopGoodsId,
			int count
		)
		{
			this.shopGoodsId = shopGoodsId;
			this.count = count;
		}

		public override string ToString()
		{
			var item = "ShopBuyGoodsInfo"
				+ " ( "
				+ "shopGoodsId: " + shopGoodsId
				+ ", count: " + count
				+ ")";
			return item;
		}
	}
}
