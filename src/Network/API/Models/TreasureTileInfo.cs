/*
 * Holds the tile id for a tile treasure. TreasureInfo.TreasureTileId reads it and returns -1 when
 * this object is not attached.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("TreasureTileInfo")]
	public class TreasureTileInfo : InfoBase
	{
		public long tileId;

		public TreasureTileInfo() {}

		public TreasureTileInfo(
			long tileId
		)
		{
			this.tileId = tileId;
		}

		public override string ToString()
		{
			var item = "TreasureTileInfo"
				+ " ( "
				+ "tileId: " + tileId
				+ ")";
			return item;
		}
	}
}
