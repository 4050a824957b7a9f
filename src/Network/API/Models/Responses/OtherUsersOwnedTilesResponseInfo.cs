/*
 * Holds another player's tiles in two parallel lists, tile infos and positions, in the same shape
 * as OwnedTilesResponseInfo; nothing here checks that the lists agree in length or ids.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Another player's tiles and where each stands; it touches no cache.
	/// </summary>
	[InfoType("OtherUsersOwnedTilesResponseInfo")]
	public class OtherUsersOwnedTilesResponseInfo : ResponseInfoBase
	{
		public List<OwnedTileInfo> infos;
		public List<OwnedTilePositionInfo> positions;

		public OtherUsersOwnedTilesResponseInfo() {}

		public OtherUsersOwnedTilesResponseInfo(
			List<OwnedTileInfo> infos,
			List<OwnedTilePositionInfo> positions
		)
		{
			this.infos = infos;
			this.positions = positions;
		}

		/// <summary>
		/// Both lists print as their type names.
		/// </summary>
		public override string ToString()
		{
			var item = "OtherUsersOwnedTilesResponseInfo"
				+ " ( "
				+ "infos: " + infos
				+ ", positions: " + positions
				+ ")";
			return item;
		}
	}
}
