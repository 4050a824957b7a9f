/*
 * Item type with no members, used as the constraint for card builders and responders.
 */
namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollItem : AutoMoveScrollItem
	{}
}
