/*
 * Bundles a UserTreasureInfo with a list of boosts. UseResponseInfo passes this object to the
 * user-status cache. ToString shows boosts only as the list's type name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
	[InfoType("UserStatusInfo")]
	public class UserStatusInfo : InfoBase
	{
		public UserTreasureInfo userTreasureInfo;
		public List<BoostInfo> boosts;

		public UserStatusInfo() {}

		public UserStatusInfo(
			UserTreasureInfo userTreasureInfo,
			List<BoostInfo> boosts
		)
		{
			this.userTreasureInfo = userTreasureInfo;
			this.boosts = boosts;
		}

		public override string ToString()
		{
			var item = "UserStatusInfo"
				+ " ( "
				+ "userTreasureInfo: " + userTreasureInfo
				+ ", boosts: " + boosts
				+ ")";
			return item;
		}
	}
}
