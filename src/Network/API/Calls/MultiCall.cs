/*
 * Posts several request-info objects in one body under "requests" to the wrapped-sequential
 * endpoint and returns one APIRequest for the whole list.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class MultiCall
    {
        private BelretecClient client;
        public MultiCall(BelretecClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// The list goes out in the order given, and nothing here checks it for null or empty.
        /// </summary>
        public APIRequest<WrappedSequentialResponseInfo> WrappedSequential(List<RequestInfoBase> requests)
        {
            var parameters = new Dictionary<string,object> {
                { "requests", requests},
            };
            return client.Post<WrappedSequentialResponseInfo>("/api/multi/wrapped_sequential", parameters);
        }
    }
}
