/*
 * Carries the list of resource versions sent by the server. ToString concatenates the list object
 * itself, so the output shows the list's type name rather than its entries.
 */
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	[InfoType("VersionAllResponseInfo")]
	public class VersionAllResponseInfo : ResponseInfoBase
	{
		public List<ResourceVersionInfo> resourceVersions;

		public VersionAllResponseInfo() {}

		public VersionAllResponseInfo(
			List<ResourceVersionInfo> resourceVersions
		)
		{
			this.resourceVersions = resourceVersions;
		}

		public override string ToString()
		{
			var item = "VersionAllResponseInfo"
				+ " ( "
				+ "resourceVersions: " + resourceVersions
				+ ")";
			return item;
		}
	}
}
