namespace Belretec.Treasure
{
	/// <summary>
	/// A treasure icon that also shows how many are given; null where no quantity applies.
	/// </summary>
	public interface IQuantifiableTreasureIconOwner : ITreasureIconOwner
	{
		int? Quantity { get; }
	}
}
