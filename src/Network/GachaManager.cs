/*
 * Builds a GachaCall on the given client for drawing a gacha and reading gacha statuses, with
 * every request issued through Call(false). A draw can go two ways. DrawGacha returns the bare
 * Future, while DrawGachaEnumerator wraps the same request in a CoComplete callback that updates
 * the cache on success before notifying the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Elrezo.Concurrent;
using Belretec.Network.API;
using Belretec.Network.API.Calls;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network
{
    public class GachaManager
    {
        private BelretecClient client;
        private GachaCall gachaCall;

        public GachaManager(BelretecClient client)
        {
            this.client  = client;
            gachaCall = new GachaCall(this.client);
        }

        public Future<DrawGachaResponseInfo> DrawGacha(long gachaId)
        {
            // This logs an error every time because the returned Future is never followed by
            // UpdateCache. Callers who need the cache refreshed use DrawGachaEnumerator.
            UnityEngine.Debug.LogError("this function will not update cache! use DrawGachaEnumerator");
            return gachaCall.DrawGacha(gachaId)
                .Call(false);
        }

        public Future<GachaStatusesResponseInfo> GachaStatuses()
        {
            return gachaCall.GachaStatuses()
                .Call(false);
        }

        public GachaStatusesRequestInfo makeGachaStatusesRequestInfo()
        {
            return gachaCall.makeGachaStatusesRequestInfo();
        }

        public IEnumerator DrawGachaEnumerator(long gachaId, Action<Result<DrawGachaResponseInfo>> onComplete)
        {
            return gachaCall.DrawGacha(gachaId)
                .Call(false)
                .CoComplete(
                    result => {
                        // Only a successful draw touches the cache. The onComplete callback gets
                        // the result either way, failures included.
                        if (result.Success)
                        {
                            result.Result.UpdateCache();
                        }
                        onComplete.SafeCall(result);
                    }
                );
        }
    }
}
