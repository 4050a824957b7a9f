/*
 * Empty responder subclass bound to the battle log scroll item type.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.MyPage
{
	public class BattleLogScrollItemResponder:AutoMoveScrollItemResponder<BattleLogScrollItem>
	{
		
	}
}
