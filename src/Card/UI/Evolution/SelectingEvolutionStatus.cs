/*
 * Evolution selection statuses, from All at 0 through EnoughRarity at 3.
 */
namespace Belretec.Card.UI.Evolution
{
	public enum SelectingEvolutionStatus
	{
		All,
		Available,
		EnoughLv,
		EnoughRarity
	}
}
