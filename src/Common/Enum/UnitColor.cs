/*
 * Unit colors with None at -1, so the default 0 is Red, not None.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum UnitColor
	{
		None = -1,
		Red,
		Blue,
		Green,
		Yellow,
		Cyan
	}
}
