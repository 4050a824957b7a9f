/*
 * Client-side mission statuses; Completed is 2, the number MissionStatusType gives Fail.
 */
using System;

namespace Belretec.Common.Enum
{
	public enum MissionStatusTypeOnClient
	{
		Challenge = 1,
		Completed,
		Received
	}
}
