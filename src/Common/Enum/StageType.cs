/*
 * Stage kinds: Normal is 1 and Limited is 2.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum StageType
	{
		Normal = 1,
		Limited
	}
}
