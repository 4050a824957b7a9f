/*
 * Holds owned items with their quantities as OwnedItemInfo entries; it implements no
 * IOwnedItemUpdatable marker and has no UpdateCache, so the item cache is untouched by it.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Every item the player owns, with its quantity.
	/// </summary>
	[InfoType("OwnedItemsResponseInfo")]
	public class OwnedItemsResponseInfo : ResponseInfoBase
	{
		public List<OwnedItemInfo> ownedItems;

		public OwnedItemsResponseInfo() {}

		public OwnedItemsResponseInfo(
			List<OwnedItemInfo> ownedItems
		)
		{
			this.ownedItems = ownedItems;
		}

		public override string ToString()
		{
			var item = "OwnedItemsResponseInfo"
				+ " ( "
				+ "ownedItems: " + ownedItems
				+ ")";
			return item;
		}
	}
}
