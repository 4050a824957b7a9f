using System;

namespace Belretec.Common.Enum
{
	/// <summary>
	/// The statuses the server sends. Completed exists only in MissionStatusTypeOnClient.
	/// </summary>
	public enum MissionStatusType
	{
		Challenge = 1,
		/// <summary>Challenge under the name MissionStatusInfo reads it by.</summary>
		UnderChallenge = Challenge,
		Fail = 2,
		Received = 3
	}
}
