/*
 * Holds the server's reply to using an item on a card: the item's new quantity and the card's
 * updated record. UpdateCahces writes both into the client caches. For the experience, gold and
 * ration boost types listed in the switch, it also flags OwnedTilesCache as dirty.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models.Responses
{
	[InfoType("UseForCardResponseInfo")]
	public class UseForCardResponseInfo : ResponseInfoBase, IOwnedCardUpdatable, IOwnedItemUpdatable
	{
		public int quantity;
		public OwnedCardInfo ownedCard;

		public UseForCardResponseInfo() {}

		public UseForCardResponseInfo(
			int quantity,
			OwnedCardInfo ownedCard
		)
		{
			this.quantity = quantity;
			this.ownedCard = ownedCard;
		}

		public override string ToString()
		{
			var item = "UseForCardResponseInfo"
				+ " ( "
				+ "quantity: " + quantity
				+ ", ownedCard: " + ownedCard
				+ ")";
			return item;
		}

		/// <summary>
		/// The caller must pass the item type, because the response holds only the quantity. The
		/// card cache is written before the item cache. An item type outside the switch leaves
		/// OwnedTilesCache unchanged.
		/// </summary>
		public void UpdateCahces(int itemType)
		{
			this.UpdateOwnedCardCache(ownedCard);
			// Pairs the caller's itemType with the quantity from the response to form the
			// owned-item record.
			var item = new OwnedItemInfo(itemType, this.quantity);
			this.UpdateOwnedItemCache(item);

			switch ((ItemType)itemType)
			{
			// 経験アイテム
			case ItemType.ExpBoost1:
			case ItemType.ExpBoost2:
			case ItemType.ExpBoost3:
			case ItemType.ExpBoost4:
			// 金アイテム
			case ItemType.GoldBoost1:
			case ItemType.GoldBoost2:
			case ItemType.GoldBoost3:
			case ItemType.GoldBoost4:
			// 食糧アイテム
			case ItemType.RationBoost1:
			case ItemType.RationBoost2:
			case ItemType.RationBoost3:
			case ItemType.RationBoost4:
				OwnedTilesCache.Instance.IsDirty = true;
				break;
			}
		}
	}
}
