/*
 * Mission scroll view; all of its behaviour comes from AutoMoveScrollView.
 */
using UnityEngine;
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Mission
{
	public class MissionScrollView : AutoMoveScrollView
	{
	}
}
