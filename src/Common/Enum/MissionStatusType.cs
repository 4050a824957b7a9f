using System;

namespace Belretec.Common.Enum
{
	/// <summary>
	/// Only these two values are defined here. Completed exists only in MissionStatusTypeOnClient.
	/// </summary>
	public enum MissionStatusType
	{
		Challenge = 1,
		Received = 3
	}
}
