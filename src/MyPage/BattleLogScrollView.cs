/*
 * Empty subclass of AutoMoveScrollView for the battle log list.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;
using Belretec.Home;

namespace Belretec.MyPage
{
	public class BattleLogScrollView : AutoMoveScrollView
	{
		
	}
}
