/*
 * News categories: None -1, All 1, then Information to Event at 2 to 4; 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum NewsCategory
	{
		None = -1,
		All = 1,
		Information,
		Important,
		Event
	}
}
