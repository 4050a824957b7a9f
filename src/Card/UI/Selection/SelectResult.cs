/*
 * Outcome of a select attempt: selected, unselected, or refused with CannotSelect.
 */
namespace Belretec.Card.UI.Selection
{
	public enum SelectResult
	{
		Selected,
		Unselected,
		CannotSelect
	}
}
