/*
 * Holds BattleHistoryInfo entries in the order the server sent them; no sorting or trimming
 * happens here, and ToString shows only the list's type name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// The player's latest battles.
	/// </summary>
	[InfoType("HistoriesResponseInfo")]
	public class HistoriesResponseInfo : ResponseInfoBase
	{
		public List<BattleHistoryInfo> histories;

		public HistoriesResponseInfo() {}

		public HistoriesResponseInfo(
			List<BattleHistoryInfo> histories
		)
		{
			this.histories = histories;
		}

		public override string ToString()
		{
			var item = "HistoriesResponseInfo"
				+ " ( "
				+ "histories: " + histories
				+ ")";
			return item;
		}
	}
}
