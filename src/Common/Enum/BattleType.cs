/*
 * Battle kinds: League 1 and Room 2, then Tutorial 1000 and Stage 1001.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BattleType
	{
		League = 1,
		Room,
		Tutorial = 1000,
		Stage
	}
}
