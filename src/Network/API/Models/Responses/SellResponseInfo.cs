/*
 * Carries the player status after a sale and copies only its treasure part into the treasure
 * cache.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player status after cards are sold for gold.
	/// </summary>
	[InfoType("SellResponseInfo")]
	public class SellResponseInfo : ResponseInfoBase, IUserTreasureUpdatable
	{
		public UserStatusInfo userStatus;

		public SellResponseInfo() {}

		public SellResponseInfo(
			UserStatusInfo userStatus
		)
		{
			this.userStatus = userStatus;
		}

		public override string ToString()
		{
			var item = "SellResponseInfo"
				+ " ( "
				+ "userStatus: " + userStatus
				+ ")";
			return item;
		}

		public void UpdateCache()
		{
			// userStatus must not be null. No other part of the status is cached here.
			this.UpdateUserTreasureCache(userStatus.userTreasureInfo);
		}
	}
}
