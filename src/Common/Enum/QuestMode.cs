/*
 * Quest modes: Normal is 1 and Weekday is 2; 0 is unnamed.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum QuestMode
	{
		Normal = 1,
		Weekday
	}
}
