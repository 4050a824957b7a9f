/*
 * Subclass with no members that marks views usable with the auto-moving storekeeper.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public class AutoMoveScrollView : SavingScrollView
	{ }
}
