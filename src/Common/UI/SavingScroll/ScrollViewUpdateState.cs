/*
 * Scroll update reasons: first init, normal init or move.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public enum ScrollViewUpdateState
	{
		FirstInit,
		NormalInit,
		Move
	}
}
