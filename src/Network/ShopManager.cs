/*
 * Wraps ShopCall to list products and buy one through the shared BelretecClient, returning
 * Futures; makeProductsRequestInfo only builds the request object and sends nothing.
 */
using System;
using Belretec.Common;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Network.API.Calls;
using Elrezo.Concurrent;

namespace Belretec.Network
{
	public class ShopManager
	{
		BelretecClient client;
		ShopCall shopCall;

		public ShopManager (BelretecClient client)
		{
			this.client = client;
			shopCall = new ShopCall (this.client);
		}
		
		public Future<ProductsResponseInfo> Products ()
		{
			var future = shopCall.Products ().Call ();
			return future;
		}
		
		public ProductsRequestInfo makeProductsRequestInfo ()
		{
			return shopCall.makeProductsRequestInfo ();
		}
		
		/// <summary>
		/// buyInfo and clientDate go to ShopCall unchanged; nothing here writes the response into
		/// any cache.
		/// </summary>
		public Future<BuyProductResponseInfo> BuyProduct(ShopBuyGoodsInfo buyInfo, DateTime clientDate)
		{
			var future = shopCall.BuyProduct(buyInfo, clientDate)
				.Call ();
			return future; 
		}
	}
}
