
/*
 * Places a composition transition can come from; Default is 0, the value an unset field holds.
 */
namespace Belretec.Card.UI.Composition
{
	public enum TransitionFrom
	{
		Default,
		CardEntrance,
		DeckSelectForVersus,
		DeckSelectForVersusByCode,
		DeckSelectForQuest
	}
}
