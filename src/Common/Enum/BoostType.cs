/*
 * Boost kinds numbered 1 to 3: experience, gold and ration.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum BoostType
	{
		Exp = 1,
		Gold,
		Ration
	}
}
