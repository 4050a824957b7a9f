/*
 * Holds one status per gacha; unlike DrawGachaResponseInfo it implements no updatable marker and
 * has no UpdateCache, so it never writes the gacha status cache itself.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// How often the player has drawn each gacha.
	/// </summary>
	[InfoType("GachaStatusesResponseInfo")]
	public class GachaStatusesResponseInfo : ResponseInfoBase
	{
		public List<GachaStatusInfo> gachaStatuses;

		public GachaStatusesResponseInfo() {}

		public GachaStatusesResponseInfo(
			List<GachaStatusInfo> gachaStatuses
		)
		{
			this.gachaStatuses = gachaStatuses;
		}

		public override string ToString()
		{
			var item = "GachaStatusesResponseInfo"
				+ " ( "
				+ "gachaStatuses: " + gachaStatuses
				+ ")";
			return item;
		}
	}
}
