/*
 * Wraps the analytics log endpoint. SendLog puts the given AnalyticsInfo under the "analyticsInfo"
 * key, posts it through the shared client and returns the typed APIRequest that the client
 * produces.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class AnalyticsCall
    {
        private BelretecClient client;
        public AnalyticsCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<SendLogResponseInfo> SendLog(AnalyticsInfo analyticsInfo)
        {
            var parameters = new Dictionary<string,object> {
                { "analyticsInfo", analyticsInfo},
            };
            return client.Post<SendLogResponseInfo>("/api/analytics/send/log", parameters);
        }
    }
}
