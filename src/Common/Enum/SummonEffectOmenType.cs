/*
 * Summon omen effect kinds, from Default at 0 to PurpleLightWithManyFeather at 5.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum SummonEffectOmenType
	{
		Default,
		Dark,
		SpotLight,
		SpotLightWithThreeFeather,
		PurpleLightWithThreeFeather,
		PurpleLightWithManyFeather
	}
}
