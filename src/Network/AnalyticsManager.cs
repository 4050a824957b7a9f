/*
 * Sends analytics logs to the server through an AnalyticsCall bound to the client given at
 * construction.
 */
using UnityEngine;
using Belretec.Network.API.Models;
using Belretec.Network.API;
using Elrezo.Concurrent;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;

namespace Belretec.Network
{
    public class AnalyticsManager
    {
        BelretecClient client;

        AnalyticsCall analyticsCall;

        public AnalyticsManager(BelretecClient client)
        {
            this.client = client;

            analyticsCall = new AnalyticsCall(this.client);
        }

        /// <summary>
        /// サーバーへ解析ログ送信を申請.
        /// </summary>
        /// <returns>サーバーへ申請.</returns>
        public Future<SendLogResponseInfo> SendLog(AnalyticsInfo analyticsInfo)
        {
            // The call is configured with ResourceCheckType.NoCheck before CallSilently runs it,
            // and the resulting future is returned without waiting on it.
            var future = analyticsCall.SendLog(analyticsInfo).ResourceCheck(Belretec.Network.API.ResourceCheckType.NoCheck).CallSilently();
            return future;
        }
    }
}
