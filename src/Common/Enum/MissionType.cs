/*
 * Mission kinds: Regular is 1 and Event is 11.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum MissionType
	{
		Regular = 1,
		Event = 11
	}
}
