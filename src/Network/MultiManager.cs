/*
 * Batches several RequestInfoBase objects into one wrapped sequential request through a MultiCall
 * built on the given client. Null entries are dropped before sending. When nothing is left, a
 * Future that has already succeeded with a null result stands in for the request. After a
 * successful response, each returned result is offered to every request through its Try method.
 * Only the two coroutine entry points are public.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Elrezo.Concurrent;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Network
{
    public class MultiManager
    {
        private BelretecClient client;
        private MultiCall multiCall;
        public MultiManager(BelretecClient client)
        {
            this.client   = client;
            multiCall = new MultiCall(this.client);
        }

        Future<WrappedSequentialResponseInfo> WrappedSequential(List<RequestInfoBase> requests)
        {
            // Null requests are stripped so an all-null or empty batch falls through to the
            // no-request branch below.
            var reqs = requests.Where(r => r != null).ToList();
            if(reqs.Count > 0)
            {
                return multiCall.WrappedSequential(reqs)
                    .ResourceCheck(ResourceCheckType.ImmediatelyCheck)
                    .Call(false);
            }
            // This is a successful Future with a null payload, so RunRequests receives null and
            // returns without calling Try.
            return Elrezo.Concurrent.Factory.FutureFactory.Success<WrappedSequentialResponseInfo>(null);
        }

        void RunRequests(List<RequestInfoBase> requests, WrappedSequentialResponseInfo result)
        {
            if(result == null)
            {
                return;
            }
            // Every request sees every result, and Try is left to decide whether one applies to
            // it. For example, 3 results and 2 requests make 6 Try calls.
            result.results.ForEach(res => requests.ForEach(request => request.Try(res)));
        }

        public IEnumerator WrappedSequentialCR(List<RequestInfoBase> requests)
        {
            var reqList = requests.Where(r => r != null).ToList();
            return WrappedSequential(reqList)
                .CoComplete(result => {
                    if(result.Success) RunRequests(reqList, result.Result);
                    }
                );
        }

        /// <summary>
        /// This params overload behaves like the List overload, so callers can pass requests
        /// inline.
        /// </summary>
        public IEnumerator WrappedSequentialCR(params RequestInfoBase [] requests)
        {
            var reqList = requests.Where(r => r != null).ToList();
            return WrappedSequential(reqList)
                .CoComplete(result => {
                    if(result.Success) RunRequests(reqList, result.Result);
                    }
                );
        }

        
    }
}
