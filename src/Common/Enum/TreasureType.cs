/*
 * Treasure types: Undefined 0, then DownHeal, Boost and ExperienceUp at 101, 201 and 301.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TreasureType
	{
		Undefined,
		DownHeal = 101,
		Boost = 201,
		ExperienceUp = 301
	}
}
