/*
 * Holds the new positions of the tiles just moved; its UpdateCache hands them to the owned-tile
 * position cache through the IOwnedTileUpdatable extension.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Where the moved tiles stand now.
	/// </summary>
	[InfoType("MoveOwnedTilesResponseInfo")]
	public class MoveOwnedTilesResponseInfo : ResponseInfoBase, IOwnedTileUpdatable
	{
		public List<OwnedTilePositionInfo> positions;

		public MoveOwnedTilesResponseInfo() {}

		public MoveOwnedTilesResponseInfo(
			List<OwnedTilePositionInfo> positions
		)
		{
			this.positions = positions;
		}

		public override string ToString()
		{
			var item = "MoveOwnedTilesResponseInfo"
				+ " ( "
				+ "positions: " + positions
				+ ")";
			return item;
		}

		/// <summary>
		/// Only positions are written; the tile infos in the cache are left as they are.
		/// </summary>
		public void UpdateCache()
		{
			this.UpdateOwnedTilePositionCache(positions);
		}
	}
}
