/*
 * Spends owned items and lists them. Use and UseForCard post the item type and count, and
 * UseForCard adds a target id. OwnedItems reads the list by GET, with a make method for its
 * request-info.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class ItemCall
    {
        private BelretecClient client;
        public ItemCall(BelretecClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// itemType and count are ints passed through unchecked, so a zero or negative count is
        /// sent as is.
        /// </summary>
        public APIRequest<UseResponseInfo> Use(int itemType, int count)
        {
            var parameters = new Dictionary<string,object> {
                { "itemType", itemType},
                { "count", count},
            };
            return client.Post<UseResponseInfo>("/api/item/use", parameters);
        }
        /// <summary>
        /// Same body as Use, plus a long target under the key "target".
        /// </summary>
        public APIRequest<UseForCardResponseInfo> UseForCard(int itemType, int count, long target)
        {
            var parameters = new Dictionary<string,object> {
                { "itemType", itemType},
                { "count", count},
                { "target", target},
            };
            return client.Post<UseForCardResponseInfo>("/api/item/use/for/card", parameters);
        }
        public APIRequest<OwnedItemsResponseInfo> OwnedItems()
        {
            return client.Get<OwnedItemsResponseInfo>("/api/item/owned_items");
        }
        public OwnedItemsRequestInfo makeOwnedItemsRequestInfo()
        {
            return new OwnedItemsRequestInfo();
        }
    }
}
