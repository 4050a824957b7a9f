/*
 * A single tips kind, Loading at 1; the default 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum TipsType
	{
		Loading = 1
	}
}
