/*
 * Effect kinds, from BattleEvent at 1 up to SummonEntranceButtonDecoration at 4.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum EffectType
	{
		BattleEvent = 1,
		BattleSpecialRewardEvent,
		SummonEntranceButton = 3,
		SummonEntranceButtonDecoration
	}
}
