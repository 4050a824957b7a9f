/*
 * Holds the player's own tiles as two parallel lists, infos and positions, in the same shape as
 * OtherUsersOwnedTilesResponseInfo; it has no UpdateCache, unlike MoveOwnedTilesResponseInfo,
 * which writes positions.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Every tile the player owns and where each stands.
	/// </summary>
	[InfoType("OwnedTilesResponseInfo")]
	public class OwnedTilesResponseInfo : ResponseInfoBase
	{
		public List<OwnedTileInfo> infos;
		public List<OwnedTilePositionInfo> positions;

		public OwnedTilesResponseInfo() {}

		public OwnedTilesResponseInfo(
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
			var item = "OwnedTilesResponseInfo"
				+ " ( "
				+ "infos: " + infos
				+ ", positions: " + positions
				+ ")";
			return item;
		}
	}
}
