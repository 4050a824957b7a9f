/*
 * Tracks progress through one tutorial, named by identifier, as a count plus a list of key-value
 * metadata entries. The list may be null or empty. ToString prints it only as its type name, not
 * its entries.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
	[InfoType("TutorialProgressInfo")]
	public class TutorialProgressInfo : InfoBase
	{
		public string identifier;
		public int progressCount;
		public List<TutorialProgressMetaInfo> metaParams;

		public TutorialProgressInfo() {}

		public TutorialProgressInfo(
			string identifier,
			int progressCount,
			List<TutorialProgressMetaInfo> metaParams
		)
		{
			this.identifier = identifier;
			this.progressCount = progressCount;
			this.metaParams = metaParams;
		}

		public override string ToString()
		{
			var item = "TutorialProgressInfo"
				+ " ( "
				+ "identifier: " + identifier
				+ ", progressCount: " + progressCount
				+ ", metaParams: " + metaParams
				+ ")";
			return item;
		}
	}
}
