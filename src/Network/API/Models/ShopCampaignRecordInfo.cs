/*
 * Records, under its own id, a count tied to one shop campaign. The class only stores the three
 * values and formats them, with no validation.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopCampaignRecordInfo")]
	public class ShopCampaignRecordInfo : InfoBase
	{
		public long id;
		public long shopCampaignId;
		public int count;

		public ShopCampaignRecordInfo() {}

		public ShopCampaignRecordInfo(
			long id,
			long shopCampaignId,
			int count
		)
		{
			this.id = id;
			this.shopCampaignId = shopCampaignId;
			this.count = count;
		}

		public override string ToString()
		{
			var item = "ShopCampaignRecordInfo"
				+ " ( "
				+ "id: " + id
				+ ", shopCampaignId: " + shopCampaignId
				+ ", count: " + count
				+ ")";
			return item;
		}
	}
}
