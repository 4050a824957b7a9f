/*
 * Carries the shop goods list from the server response with no cache step, so whoever receives it
 * reads products directly.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The goods on sale in the shop.
	/// </summary>
	[InfoType("ProductsResponseInfo")]
	public class ProductsResponseInfo : ResponseInfoBase
	{
		public List<ShopGoodsInfo> products;

		public ProductsResponseInfo() {}

		public ProductsResponseInfo(
			List<ShopGoodsInfo> products
		)
		{
			this.products = products;
		}

		public override string ToString()
		{
			// products prints as its list type name, not its goods.
			var item = "ProductsResponseInfo"
				+ " ( "
				+ "products: " + products
				+ ")";
			return item;
		}
	}
}
