/*
 * Carries the tiles and treasure after a pick from owned tiles. UpdateCache writes both into the
 * client caches through the cache helpers called on this instance.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The tiles after their stock is picked, and the player's treasure with what was picked.
	/// </summary>
	[InfoType("PickFromOwnedTilesResponseInfo")]
	public class PickFromOwnedTilesResponseInfo : ResponseInfoBase, IOwnedTileUpdatable, IUserTreasureUpdatable
	{
		public List<OwnedTileInfo> ownedTiles;
		public UserTreasureInfo userTreasureInfo;

		public PickFromOwnedTilesResponseInfo() {}

		public PickFromOwnedTilesResponseInfo(
			List<OwnedTileInfo> ownedTiles,
			UserTreasureInfo userTreasureInfo
		)
		{
			this.ownedTiles = ownedTiles;
			this.userTreasureInfo = userTreasureInfo;
		}

		public override string ToString()
		{
			var item = "PickFromOwnedTilesResponseInfo"
				+ " ( "
				+ "ownedTiles: " + ownedTiles
				+ ", userTreasureInfo: " + userTreasureInfo
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			// Tiles are written before treasure. Both fields are passed on as received, with no
			// null check here.
			this.UpdateOwnedTileCache(ownedTiles);
			this.UpdateUserTreasureCache(userTreasureInfo);
		}
	}
}
