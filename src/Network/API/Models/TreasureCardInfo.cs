/*
 * Identifies a card inside a TreasureInfo by cardId, with exp and rarityPoint.
 * TreasureInfo.TreasureCardId reads cardId from this object and returns -1 when it is absent.
 */
namespace Belretec.Network.API.Models
{
	[InfoType("TreasureCardInfo")]
	public class TreasureCardInfo : InfoBase
	{
		public long cardId;
		public int exp;
		public int rarityPoint;

		public TreasureCardInfo() {}

		public TreasureCardInfo(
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
			var item = "TreasureCardInfo"
				+ " ( "
				+ "cardId: " + cardId
				+ ", exp: " + exp
				+ ", rarityPoint: " + rarityPoint
				+ ")";
			return item;
		}
	}
}
