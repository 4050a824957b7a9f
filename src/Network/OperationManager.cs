/*
 * Builds an OperationCall on the given client and exposes a paged news list request for one
 * category, issued with Call(false). A matching make method builds the request object without
 * sending it. Both methods use the same start and count defaults.
 */
using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Models.Requests;

namespace Belretec.Network
{
    public class OperationManager
    {
        private BelretecClient client;
        private OperationCall operationCall;

        public OperationManager(BelretecClient client)
        {
            this.client  = client;
            operationCall = new OperationCall(this.client);
        }

        /// <summary>
        /// With the defaults, NewsList(2) passes category 2, start 0 and count 50 to the builder.
        /// Both paging values are forwarded without any range check.
        /// </summary>
        public Future<NewsListResponseInfo> NewsList(int category, int start = 0, int count = 50)
        {
            return operationCall.NewsList(category, start, count)
                .Call(false);
        }

        public NewsListRequestInfo makeNewsListRequestInfo(int category, int start = 0, int count = 50)
        {
            return operationCall.makeNewsListRequestInfo(category, start, count);
        }
    }
}
