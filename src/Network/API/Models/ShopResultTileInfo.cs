/*
 * Holds only the tile id of a shop result. The parameterless constructor leaves it at 0.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopResultTileInfo")]
	public class ShopResultTileInfo : InfoBase
	{
		public long tileId;

		public ShopResultTileInfo() {}

		public ShopResultTileInfo(
			long tileId
		)
		{
			this.tileId = tileId;
		}

		public override string ToString()
		{
			var item = "ShopResultTileInfo"
				+ " ( "
				+ "tileId: " + tileId
				+ ")";
			return item;
		}
	}
}
