using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player status after a purchase with gems, and the goods on sale after it.
	/// </summary>
	[InfoType("BuyProductResponseInfo")]
	public class BuyProductResponseInfo : ResponseInfoBase, IUserStatusUpdatable
	{
		public UserStatusInfo userStatus;
		public List<ShopGoodsInfo> products;

		public BuyProductResponseInfo() {}

		public BuyProductResponseInfo(
			UserStatusInfo userStatus,
			List<ShopGoodsInfo> products
		)
		{
			this.userStatus = userStatus;
			this.products = products;
		}

		public override string ToString()
		{
			var item = "BuyProductResponseInfo"
				+ " ( "
				+ "userStatus: " + userStatus
				+ ", products: " + products
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			this.UpdateUserStatusCache(userStatus);
		}
	}
}
