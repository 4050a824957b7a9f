/*
 * Interface for a scroll item that is filled with a deck, given the deck's id.
 */
namespace Belretec.Card.UI.DeckSelect
{
	public interface IDeckScrollItem
	{
		void SetDeck(long deckId);
	}
}
