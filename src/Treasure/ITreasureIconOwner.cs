namespace Belretec.Treasure
{
	/// <summary>
	/// Something shown as a treasure icon: its treasure type and the id that goes with that type.
	/// </summary>
	public interface ITreasureIconOwner
	{
		int TreasureType { get; }

		/// <summary>
		/// -1 unless the treasure is an item.
		/// </summary>
		int TreasureItemType { get; }

		/// <summary>
		/// -1 unless the treasure is a card.
		/// </summary>
		long TreasureCardId { get; }

		/// <summary>
		/// -1 unless the treasure is a tile.
		/// </summary>
		long TreasureTileId { get; }
	}
}
