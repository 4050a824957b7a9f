/*
 * Draws from a gacha by posting its id and lists gacha statuses by GET. The make method builds the
 * matching statuses request-info without sending it.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class GachaCall
    {
        private BelretecClient client;
        public GachaCall(BelretecClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// Only gachaId is posted, under the key "gachaId".
        /// </summary>
        public APIRequest<DrawGachaResponseInfo> DrawGacha(long gachaId)
        {
            var parameters = new Dictionary<string,object> {
                { "gachaId", gachaId},
            };
            return client.Post<DrawGachaResponseInfo>("/api/gacha/draw_gacha", parameters);
        }
        public APIRequest<GachaStatusesResponseInfo> GachaStatuses()
        {
            return client.Get<GachaStatusesResponseInfo>("/api/gacha/gacha_statuses");
        }
        public GachaStatusesRequestInfo makeGachaStatusesRequestInfo()
        {
            return new GachaStatusesRequestInfo();
        }
    }
}
