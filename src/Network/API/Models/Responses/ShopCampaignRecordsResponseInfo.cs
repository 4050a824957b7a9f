/*
 * Carries the player's shop campaign records from the server with no cache step. A null or empty
 * list reaches the caller unchanged.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player's records of the shop campaigns.
	/// </summary>
	[InfoType("ShopCampaignRecordsResponseInfo")]
	public class ShopCampaignRecordsResponseInfo : ResponseInfoBase
	{
		public List<ShopCampaignRecordInfo> records;

		public ShopCampaignRecordsResponseInfo() {}

		public ShopCampaignRecordsResponseInfo(
			List<ShopCampaignRecordInfo> records
		)
		{
			this.records = records;
		}

		public override string ToString()
		{
			// records prints as the list type name, not its entries.
			var item = "ShopCampaignRecordsResponseInfo"
				+ " ( "
				+ "records: " + records
				+ ")";
			return item;
		}
	}
}
