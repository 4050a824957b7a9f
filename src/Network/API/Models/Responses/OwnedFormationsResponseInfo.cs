/*
 * Holds only formation ids as longs, not formation details; nothing here removes duplicates, and
 * ToString shows only the list's type name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// Ids of the formations the player owns.
	/// </summary>
	[InfoType("OwnedFormationsResponseInfo")]
	public class OwnedFormationsResponseInfo : ResponseInfoBase
	{
		public List<long> formationIds;

		public OwnedFormationsResponseInfo() {}

		public OwnedFormationsResponseInfo(
			List<long> formationIds
		)
		{
			this.formationIds = formationIds;
		}

		public override string ToString()
		{
			var item = "OwnedFormationsResponseInfo"
				+ " ( "
				+ "formationIds: " + formationIds
				+ ")";
			return item;
		}
	}
}
