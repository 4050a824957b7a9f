/*
 * Carries the player's stage records as the server sent them. Nothing is cached or checked here.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player's record of every stage played.
	/// </summary>
	[InfoType("StageRecordsResponseInfo")]
	public class StageRecordsResponseInfo : ResponseInfoBase
	{
		public List<StageRecordInfo> records;

		public StageRecordsResponseInfo() {}

		public StageRecordsResponseInfo(
			List<StageRecordInfo> records
		)
		{
			this.records = records;
		}

		public override string ToString()
		{
			// records prints as its list type name rather than the records themselves.
			var item = "StageRecordsResponseInfo"
				+ " ( "
				+ "records: " + records
				+ ")";
			return item;
		}
	}
}
