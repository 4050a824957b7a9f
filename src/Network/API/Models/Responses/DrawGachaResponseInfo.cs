using System.Collections.Generic;
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// What a draw gave, the gacha statuses after it and the player status after paying for it.
	/// </summary>
	[InfoType("DrawGachaResponseInfo")]
	public class DrawGachaResponseInfo : ResponseInfoBase, IGachaStatusUpdatable, IUserTreasureUpdatable
	{
		public GachaTreasureInfo rewardInfo;
		public List<GachaStatusInfo> gachaStatuses;
		public UserStatusInfo userStatus;

		public DrawGachaResponseInfo() {}

		public DrawGachaResponseInfo(
			GachaTreasureInfo rewardInfo,
			List<GachaStatusInfo> gachaStatuses,
			UserStatusInfo userStatus
		)
		{
			this.rewardInfo = rewardInfo;
			this.gachaStatuses = gachaStatuses;
			this.userStatus = userStatus;
		}

		public override string ToString()
		{
			var item = "DrawGachaResponseInfo"
				+ " ( "
				+ "rewardInfo: " + rewardInfo
				+ ", gachaStatuses: " + gachaStatuses
				+ ", userStatus: " + userStatus
				+ ")";
			return item;
		}

		/// <summary>
		/// Applies the drawn cards and tiles, the new gacha statuses and the spent currency to their
		/// caches.
		/// </summary>
		public void UpdateCache()
		{
			rewardInfo.UpdateCache();
			this.UpdateGachaStatusCache(gachaStatuses);
			this.UpdateUserTreasureCache(userStatus.userTreasureInfo);
		}
	}
}
