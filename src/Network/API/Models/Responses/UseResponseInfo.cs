/*
 * Holds the reply to using an item: the item's new quantity and the user's status. UpdateCahce
 * writes both into the item cache and the user-status cache.
 */
using Belretec.Common.Cache;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("UseResponseInfo")]
	public class UseResponseInfo : ResponseInfoBase, IOwnedItemUpdatable, IUserStatusUpdatable
	{
		public int quantity;
		public UserStatusInfo userStatus;

		public UseResponseInfo() {}

		public UseResponseInfo(
			int quantity,
			UserStatusInfo userStatus
		)
		{
			this.quantity = quantity;
			this.userStatus = userStatus;
		}

		public override string ToString()
		{
			var item = "UseResponseInfo"
				+ " ( "
				+ "quantity: " + quantity
				+ ", userStatus: " + userStatus
				+ ")";
			return item;
		}

		/// <summary>
		/// The item type comes from the caller, because the response carries only the quantity. The
		/// item cache is written before the user status.
		/// </summary>
		public void UpdateCahce(int itemType)
		{
			var item = new OwnedItemInfo(itemType, this.quantity);
			this.UpdateOwnedItemCache(item);
			this.UpdateUserStatusCache(userStatus);
		}
	}
}
