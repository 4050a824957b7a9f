/*
 * Carries the captains chosen for starting a stage, as a list of CaptainColorSelfInfo. The list is
 * passed through unchanged, and ToString prints only the list's type name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
	[InfoType("StageStartRequestSelfInfo")]
	public class StageStartRequestSelfInfo : InfoBase
	{
		public List<CaptainColorSelfInfo> captains;

		public StageStartRequestSelfInfo() {}

		public StageStartRequestSelfInfo(
			List<CaptainColorSelfInfo> captains
		)
		{
			this.captains = captains;
		}

		public override string ToString()
		{
			var item = "StageStartRequestSelfInfo"
				+ " ( "
				+ "captains: " + captains
				+ ")";
			return item;
		}
	}
}
