/*
 * Mission frequencies: Once is 1, then Daily, Weekly and Monthly at 11 to 13.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum MissionFrequencyType
	{
		Once = 1,
		Daily = 11,
		Weekly = 12,
		Monthly = 13
	}
}
