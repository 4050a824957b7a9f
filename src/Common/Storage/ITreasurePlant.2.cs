namespace Belretec.Common.Storage
{
	/// <summary>
	/// Producer with a stock limit that is reached after a given number of seconds.
	/// </summary>
	public interface ITreasurePlant : Belretec.Treasure.ITreasureIconOwner
	{
		int SecondsToProduceMax { get; }

		int MaxStockpile { get; }
	}
}
