/*
 * Battle API event codes with gaps; the conflict variants after Conflict 40 take 41 to 44.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BattleApiEventType
	{
		Ready = 5,
		Skip = 11,
		Operation = 12,
		Result = 15,
		Resign = 20,
		AcceptTimeOut = 30,
		Conflict = 40,
		ConflictByBadMove,
		ConflictByHashMiss,
		ConflictByResultMiss,
		ConflictByTimeOut
	}
}
