/*
 * Screens using sort and filter: card screens at 110 to 150, tile screens at 210 and 220.
 */
namespace Belretec.Common.Storage.Local
{
	public enum UIUsingSortAndFilter
	{
		OwnedCardList = 110,
		Composition = 120,
		DeckEditor = 130,
		DeckEditorFlaunt = 131,
		Repatration = 140,
		CardSelector = 150,
		TileWarehouse = 210,
		TileUpgrade = 220
	}
}
