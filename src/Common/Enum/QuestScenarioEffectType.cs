/*
 * A single quest scenario effect, BackgroundColor at 1; the default 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum QuestScenarioEffectType
	{
		BackgroundColor = 1
	}
}
