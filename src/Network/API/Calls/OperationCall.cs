/*
 * Fetches one page of the news list for a category by GET, with paging passed as query parameters.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
namespace Belretec.Network.API.Calls
{
    public class OperationCall
    {
        private BelretecClient client;
        public OperationCall(BelretecClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// The defaults ask for the first 50 items: category 3 becomes
        /// "/api/operation/news_list/3?start=0&amp;count=50".
        /// </summary>
        public APIRequest<NewsListResponseInfo> NewsList(int category, int start = 0, int count = 50)
        {
            return client.Get<NewsListResponseInfo>($"/api/operation/news_list/{category}?start={start}&count={count}");
        }
        /// <summary>
        /// These defaults match NewsList, so both describe the same page when called with the same
        /// arguments.
        /// </summary>
        public NewsListRequestInfo makeNewsListRequestInfo(int category, int start = 0, int count = 50)
        {
            return new NewsListRequestInfo(category, start, count);
        }
    }
}
