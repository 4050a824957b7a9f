/*
 * Holds the item type for an item treasure. TreasureInfo.TreasureItemType reads it and returns -1
 * when this object is not attached.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("TreasureItemInfo")]
	public class TreasureItemInfo : InfoBase
	{
		public int itemType;

		public TreasureItemInfo() {}

		public TreasureItemInfo(
			int itemType
		)
		{
			this.itemType = itemType;
		}

		public override string ToString()
		{
			var item = "TreasureItemInfo"
				+ " ( "
				+ "itemType: " + itemType
				+ ")";
			return item;
		}
	}
}
