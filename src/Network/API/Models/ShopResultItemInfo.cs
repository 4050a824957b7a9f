/*
 * Holds only the item type of a shop result, as a raw int. Nothing checks that the value maps to a
 * defined ItemType.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopResultItemInfo")]
	public class ShopResultItemInfo : InfoBase
	{
		public int itemType;

		public ShopResultItemInfo() {}

		public ShopResultItemInfo(
			int itemType
		)
		{
			this.itemType = itemType;
		}

		public override string ToString()
		{
			var item = "ShopResultItemInfo"
				+ " ( "
				+ "itemType: " + itemType
				+ ")";
			return item;
		}
	}
}
