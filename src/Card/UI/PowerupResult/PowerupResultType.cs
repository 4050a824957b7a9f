/*
 * The kinds of power-up whose result is shown: item use, evolution or composition.
 */
namespace Belretec.Card.UI.PowerupResult
{
	public enum PowerupResultType
	{
		UseItem,
		Evolution,
		Composition
	}
}
