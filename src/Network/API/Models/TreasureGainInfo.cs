/*
 * Describes a plain gain of a treasure type and quantity. It is exposed through the treasure-icon
 * interfaces without card or tile details.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Network.API.Models
{
	[InfoType("TreasureGainInfo")]
	public class TreasureGainInfo : InfoBase, ITreasureIconOwner, IQuantifiableTreasureIconOwner
	{
		public int treasureType;
		public int quantity;
		public int itemType;

		public TreasureGainInfo() {}

		public TreasureGainInfo(
			int treasureType,
			int quantity,
			int itemType
		)
		{
			this.treasureType = treasureType;
			this.quantity = quantity;
			this.itemType = itemType;
		}

		public override string ToString()
		{
			var item = "TreasureGainInfo"
				+ " ( "
				+ "treasureType: " + treasureType
				+ ", quantity: " + quantity
				+ ", itemType: " + itemType
				+ ")";
			return item;
		}

		public int TreasureType
		{
			get { return treasureType; }
		}

		public int TreasureItemType
		{
			// itemType counts only for item treasures. For example, a gold gain whose itemType is
			// 3 still reports -1.
			get { return treasureType == (int)TreasureEnum.Item ? itemType : -1; }
		}

		public long TreasureCardId
		{
			// This type has no card or tile, so both ids are fixed at -1, the same no-value marker
			// that TreasureInfo uses.
			get { return -1; }
		}

		public long TreasureTileId
		{
			get { return -1; }
		}

		/****************************/
		/* IQuantifiableTreasureIconOwner */
		/****************************/

		public int? Quantity
		{
			// Never null: the plain int is wrapped into int?.
			get { return this.quantity; }
		}
	}
}
