/*
 * Battle result codes: 1 to 8, then LoseByDisconnect 10, then LoseInKill0 to LoseInKill2 at 200 to
 * 202.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BattleResultType
	{
		Win = 1,
		Lose,
		Draw,
		WinByResign,
		LoseByResign,
		WinByTurnCount,
		LoseByTurnCount,
		DrawByTurnCount,
		LoseByDisconnect = 10,
		LoseInKill0 = 200,
		LoseInKill1,
		LoseInKill2
	}
}
