/*
 * Lists shop products by GET and buys one by posting its buy info with a client timestamp.
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using System.Collections.Generic;
namespace Belretec.Network.API.Calls
{
    public class ShopCall
    {
        private BelretecClient client;
        public ShopCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<ProductsResponseInfo> Products()
        {
            return client.Get<ProductsResponseInfo>("/api/shop/products");
        }
        /// <summary>
        /// Builds the Products request-info without sending it.
        /// </summary>
        public ProductsRequestInfo makeProductsRequestInfo()
        {
            return new ProductsRequestInfo();
        }
        /// <summary>
        /// buyInfo and clientDate go under those keys; the DateTime is passed as given, and its
        /// serialization is left to the client.
        /// </summary>
        public APIRequest<BuyProductResponseInfo> BuyProduct(ShopBuyGoodsInfo buyInfo, System.DateTime clientDate)
        {
            var parameters = new Dictionary<string,object> {
                { "buyInfo", buyInfo},
                { "clientDate", clientDate},
            };
            return client.Post<BuyProductResponseInfo>("/api/shop/buy_product", parameters);
        }
    }
}
