/*
 * Battle AI kinds: Basic is 1 and ReleaseRuleBasic follows as 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BattleAIType
	{
		Basic = 1,
		ReleaseRuleBasic
	}
}
