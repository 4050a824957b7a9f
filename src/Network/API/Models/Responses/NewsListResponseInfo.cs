/*
 * Holds the NewsInfo entries of one page in the server's order, with no page number or total;
 * ToString shows only the list's type name.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models.Responses
{


	/// <summary>
	/// One page of the news of a category.
	/// </summary>
	[InfoType("NewsListResponseInfo")]
	public class NewsListResponseInfo : ResponseInfoBase
	{
		public List<NewsInfo> newsList;

		public NewsListResponseInfo() {}

		public NewsListResponseInfo(
			List<NewsInfo> newsList
		)
		{
			this.newsList = newsList;
		}

		public override string ToString()
		{
			var item = "NewsListResponseInfo"
				+ " ( "
				+ "newsList: " + newsList
				+ ")";
			return item;
		}
	}
}
