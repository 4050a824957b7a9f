/*
 * Describes one shop entry: its display text, sort order, showcase, purchase limit, costs and the
 * treasures it grants. IconImagePath turns the file field into a resource path by means of a
 * shared format string.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
	[InfoType("ShopGoodsInfo")]
	public class ShopGoodsInfo : InfoBase
	{
		public long id;
		public int saleType;
		public int shopProductApiType;
		public int limitCount;
		public string name;
		public string explanation;
		public int sortingOrder;
		public int showcaseId;
		public string file;
		public bool enabled;
		/// <summary>
		/// cost and treasure are separate lists that can differ in length. ToString shows only
		/// their type names, not their contents.
		/// </summary>
		public List<CostTreasureInfo> cost;
		public List<TreasureInfo> treasure;

		public ShopGoodsInfo() {}

		public ShopGoodsInfo(
			long id,
			int saleType,
			int shopProductApiType,
			int limitCount,
			string name,
			string explanation,
			int sortingOrder,
			int showcaseId,
			string file,
			bool enabled,
			List<CostTreasureInfo> cost,
			List<TreasureInfo> treasure
		)
		{
			this.id = id;
			this.saleType = saleType;
			this.shopProductApiType = shopProductApiType;
			this.limitCount = limitCount;
			this.name = name;
			this.explanation = explanation;
			this.sortingOrder = sortingOrder;
			this.showcaseId = showcaseId;
			this.file = file;
			this.enabled = enabled;
			this.cost = cost;
			this.treasure = treasure;
		}

		/// <summary>
		/// This field is static and shared by all instances. Both {0} slots take the same value, so
		/// a file of "x" yields "Shop/x/x".
		/// </summary>
		private static string iconImageDir = "Shop/{0}/{0}";

		public override string ToString()
		{
			var item = "ShopGoodsInfo"
				+ " ( "
				+ "id: " + id
				+ ", saleType: " + saleType
				+ ", shopProductApiType: " + shopProductApiType
				+ ", limitCount: " + limitCount
				+ ", name: " + name
				+ ", explanation: " + explanation
				+ ", sortingOrder: " + sortingOrder
				+ ", showcaseId: " + showcaseId
				+ ", file: " + file
				+ ", enabled: " + enabled
				+ ", cost: " + cost
				+ ", treasure: " + treasure
				+ ")";
			return item;
		}

		public string IconImagePath
		{
			get { return iconImageDir.Fmt(file); }
		}
	}
}
