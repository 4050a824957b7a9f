/*
 * Mission-list version of the auto-move scroll responder; it adds no behaviour.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Mission
{
	public class MissionScrollItemResponder : AutoMoveScrollItemResponder<MissionScrollItem>
	{
	}
}
