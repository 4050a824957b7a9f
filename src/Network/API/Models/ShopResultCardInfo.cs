/*
 * Identifies a card in a shop result by cardId, with its exp and rarityPoint. It has the same
 * three fields as TreasureCardInfo but is a separate type.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("ShopResultCardInfo")]
	public class ShopResultCardInfo : InfoBase
	{
		public long cardId;
		public int exp;
		public int rarityPoint;

		public ShopResultCardInfo() {}

		public ShopResultCardInfo(
			long cardId,
			int exp,
			int rarityPoint
		)
		{
			this.cardId = cardId;
			this.exp = exp;
			this.rarityPoint = rarityPoint;
		}

		public override string ToString()
		{
			var item = "ShopResultCardInfo"
				+ " ( "
				+ "cardId: " + cardId
				+ ", exp: " + exp
				+ ", rarityPoint: " + rarityPoint
				+ ")";
			return item;
		}
	}
}
