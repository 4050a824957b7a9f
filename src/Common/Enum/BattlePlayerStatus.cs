using System;

namespace Belretec.Common.Enum
{
	/// <summary>
	/// Playing is 0, so a new status means the battle is still in progress.
	/// </summary>
	public enum BattlePlayerStatus
	{
		Playing,
		LeftWin,
		RightWin,
		Draw,

		// The battle's controller and main loop name the undecided status so.
		Undefined = Playing,
		Undecided = Playing,
	}
}
