/*
 * Carries the player's mission statuses as the server listed them, with no cache step and no
 * checks.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player's status of every mission.
	/// </summary>
	[InfoType("StatusesResponseInfo")]
	public class StatusesResponseInfo : ResponseInfoBase
	{
		public List<MissionStatusInfo> statuses;

		public StatusesResponseInfo() {}

		public StatusesResponseInfo(
			List<MissionStatusInfo> statuses
		)
		{
			this.statuses = statuses;
		}

		public override string ToString()
		{
			// statuses prints as the list type name, and a null list prints nothing.
			var item = "StatusesResponseInfo"
				+ " ( "
				+ "statuses: " + statuses
				+ ")";
			return item;
		}
	}
}
