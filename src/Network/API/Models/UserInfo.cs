/*
 * Carries a user's profile from the server. It holds the id, name and comment, owned-card and
 * warehouse-tile limits with their extension values, the rating and best rating, the total win
 * count and the name of a deck to display. Every field is public and copied straight from the
 * constructor, and ToString lists them in declaration order.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("UserInfo")]
	public class UserInfo : InfoBase
	{
		public long id;
		public string userName;
		public string comment;
		public int maxOwnedCard;
		public int maxWarehouseTile;
		public int extendBuilder;
		public int extendDisplayTile;
		/// <summary>
		/// rate and bestRate are separate values. Nothing here keeps bestRate at or above rate.
		/// </summary>
		public int rate;
		public string flauntDeckName;
		public int totalBattleWinCount;
		public int bestRate;

		public UserInfo() {}

		public UserInfo(
			long id,
			string userName,
			string comment,
			int maxOwnedCard,
			int maxWarehouseTile,
			int extendBuilder,
			int extendDisplayTile,
			int rate,
			string flauntDeckName,
			int totalBattleWinCount,
			int bestRate
		)
		{
			this.id = id;
			this.userName = userName;
			this.comment = comment;
			this.maxOwnedCard = maxOwnedCard;
			this.maxWarehouseTile = maxWarehouseTile;
			this.extendBuilder = extendBuilder;
			this.extendDisplayTile = extendDisplayTile;
			this.rate = rate;
			this.flauntDeckName = flauntDeckName;
			this.totalBattleWinCount = totalBattleWinCount;
			this.bestRate = bestRate;
		}

		public override string ToString()
		{
			var item = "UserInfo"
				+ " ( "
				+ "id: " + id
				+ ", userName: " + userName
				+ ", comment: " + comment
				+ ", maxOwnedCard: " + maxOwnedCard
				+ ", maxWarehouseTile: " + maxWarehouseTile
				+ ", extendBuilder: " + extendBuilder
				+ ", extendDisplayTile: " + extendDisplayTile
				+ ", rate: " + rate
				+ ", flauntDeckName: " + flauntDeckName
				+ ", totalBattleWinCount: " + totalBattleWinCount
				+ ", bestRate: " + bestRate
				+ ")";
			return item;
		}
	}
}
