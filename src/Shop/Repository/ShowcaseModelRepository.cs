/*
 * Holds the shop's product list, merged from two sources. One source is the in-game goods from the
 * shop manager. The other is the real-money items from the payment manager, whose details are
 * refreshed from store product data. Each updater resets its flag and returns a request; that
 * request's success callback rebuilds only its own share of showcaseProductModels, re-sorts the
 * list, clears the category cache and raises OnUpdated. Queries refuse to answer until both flags
 * are true. Category views are lists of positions in the sorted list, built lazily and cached
 * until the next rebuild.
 */
using System.Collections.Generic;

using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
using Belretec.Payment;
using Belretec.Shop;
using System.Text.RegularExpressions;
using Elrezo;

using System.Linq;

namespace Belretec.Shop.Repository
{
    /// <summary>
    /// Pairs one showcase category with the positions of its products in the repository's sorted
    /// list; GetByProductId takes those positions as product ids.
    /// </summary>
    public class ShowcaseModel
    {
        public ShopShowCaseType categoryId;
        public List<long> ShowcaseProductIdList;

        public ShowcaseModel(ShopShowCaseType showcaseId, List<long> productIdList)
        {
            categoryId = showcaseId;
            ShowcaseProductIdList = productIdList;
        }
    }

    public class ShowcaseModelRepository : SingletonMonoBehaviour<ShowcaseModelRepository>, IAutoCreate
    {
        ////////////////////////////////////////////////////////////
        // instances
        //
        Dictionary<ShopShowCaseType, ShowcaseModel> showcaseModelDic;
        /// <summary>
        /// Mixes shop goods, whose paymentItemInfo is null, with real-money items, whose
        /// paymentItemInfo is set; each updater removes and re-adds only its own kind.
        /// </summary>
        List<ShowcaseProductModel> showcaseProductModels;

        /// <summary>
        /// Matches whitespace followed by a parenthesised group, so Replace turns "Pack (Store)"
        /// into "Pack".
        /// </summary>
        static readonly Regex ProductNameRegex = new Regex(@"\s*\([^\)]+\)");

        ////////////////////////////////////////////////////////////
        // state values
        //
        bool isShopProductInitialized = true;
        /// <summary>
        /// Both flags start true, so IsPrepared holds before any update; each updater sets its flag
        /// to false until its data has been applied.
        /// </summary>
        bool isPaymentProductInitialized = true;

        public event ShowcaseModelUpdatedHandler OnUpdated;
        public delegate void ShowcaseModelUpdatedHandler();

        public bool IsPrepared => isShopProductInitialized && isPaymentProductInitialized;

        ////////////////////////////////////////////////////////////
        // MonoBehaviour
        //
        void Awake()
        {
            showcaseModelDic = new Dictionary<ShopShowCaseType, ShowcaseModel>();
            showcaseProductModels = new List<ShowcaseProductModel>();
        }

        ////////////////////////////////////////////////////////////
        // functions
        //
        public RequestInfoBase UpdateShopProductsRequest()
        {
            // Queries return null or None from here until SetProducts runs in the success
            // callback.
            isShopProductInitialized = false;

            var request = NetworkMaster.Instance.ShopManager.makeProductsRequestInfo();
            request.OnSuccess((ProductsResponseInfo response) => SetProducts(response.products));

            return request;
        }

        /// <summary>
        /// Replaces the shop goods and keeps the real-money entries, so the two sources can finish
        /// in either order.
        /// </summary>
        public void SetProducts(List<ShopGoodsInfo> goods)
        {
            isShopProductInitialized = false;

            // Cached category lists hold positions, and the rebuild below shifts positions, so the
            // cache is dropped.
            showcaseModelDic.Clear();

            // Removes only the previous shop goods; entries that carry paymentItemInfo stay.
            showcaseProductModels.RemoveAll(model => model.paymentItemInfo == null);

            for (int i = 0; i < goods.Count; i++)
            {
                showcaseProductModels.Add(new ShowcaseProductModel(goods[i]));
            }

            // お勧めが先頭（0）にある前提で扱われているところがあるので、ソートが必要
            showcaseProductModels.Sort((x, y) => (int)(x.sortingOrder - y.sortingOrder));

            // List.Sort is not stable, so entries with equal sortingOrder may change places
            // between rebuilds, and with them the positions used as product ids.
            isShopProductInitialized = true;

            OnUpdated?.Invoke();
        }

        public RequestInfoBase UpdatePaymentProductsRequest()
        {
            // Stays false until both the server list has arrived and the store lookup coroutine
            // has called back.
            isPaymentProductInitialized = false;

            // Looked up in this object's scene now and used later inside the success callback.
            var purchaseController = ShopPurchasePopupController.GetInstance(gameObject.scene);
            var request = NetworkMaster.Instance.PaymentManager.makePaymentGoogleListRequestInfo();
            request.OnSuccess((PaymentGoogleListResponseInfo response) =>
            {
                var paymentItems = response.items;
                // The store details load in a coroutine on this component, so the inner callback
                // can run frames after the network success.
                StartCoroutine(purchaseController.GetProductItems(paymentItems,
                        (List<ProductItem> productItems) =>
            {
                AddPaymentItems(paymentItems, productItems);

                isPaymentProductInitialized = true;
                OnUpdated?.Invoke();
            }));
            });

            return request;
        }

        /// <summary>
        /// Rebuilds the real-money entries, overwriting price, name and explanation on the server
        /// items with values from the matching store products.
        /// </summary>
        private void AddPaymentItems(List<PaymentItemInfo> paymentItemInfoList, List<ProductItem> productItems)
        {
            showcaseProductModels.RemoveAll(model => model.paymentItemInfo != null);

            showcaseModelDic.Clear();

            // With no payment items, the old real-money entries are already gone and the shop
            // goods keep their earlier sort order.
            if(paymentItemInfoList.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < paymentItemInfoList.Count; i++)
            {
                var paymentItem = paymentItemInfoList[i];
                if (!productItems.IsNullOrEmpty())
                {
                    // Payment items are matched to store products by platformItemId; an item with
                    // no match keeps its server values.
                    var productItem = productItems.Find(product => product.platformItemId == paymentItem.platformItemId);
                    if (productItem != null)
                    {
                        // サーバー値が正しくないので、各ストアの返却値から設定する
                        var priceStr = productItem.price;
                        // Keeps only digits and dots from the store's price string, so "¥1,200"
                        // becomes "1200" and then 1200 after truncation to int.
                        var number = new string(priceStr.Where(ch => char.IsDigit(ch) || ch == '.').ToArray());
                        var p = (int)double.Parse(number);
                        // When the store price differs from the server price, the item is disabled
                        // and given the store price. When they match, isEnable stays as the server
                        // sent it.
                        if (p != paymentItem.price)
                        {
                            paymentItem.isEnable = false;
                            paymentItem.price = p;
                        }
                        paymentItem.Name = ProductNameRegex.Replace(productItem.name, string.Empty);
                        paymentItem.Explanation = productItem.explanation;
                    }
                }
                // The loop index becomes the model's shopProductId and its sortingOrder.
                var model = new ShowcaseProductModel(paymentItem, i);
                showcaseProductModels.Add(model);
            }

            showcaseProductModels.Sort((x, y) => (int)(x.sortingOrder - y.sortingOrder));
        }

        /// <summary>
        /// Returns null when not prepared. The first call for a category builds its list and stores
        /// it until the next rebuild clears the cache.
        /// </summary>
        public ShowcaseModel GetByCategory(ShopShowCaseType category)
        {
            if (!IsPrepared)
            {
                Debug.LogWarning("Unexpected: Not Prepared Repository");
                return null;
            }

            if (showcaseModelDic.ContainsKey(category))
            {
                return showcaseModelDic[category];
            }

            var showcaseModel = CreateShowcaseModel(category);
            showcaseModelDic.Add(category, showcaseModel);

            return showcaseModel;
        }
        
        /// <summary>
        /// productId is cast to int and read as a position in the sorted list, matching what
        /// CreateShowcaseModel hands out. For example, a category list [0, 3] means
        /// GetByProductId(3) returns the fourth entry. Positions out of range give None.
        /// </summary>
        public Option<ShowcaseProductModel> GetByProductId(long productId)
        {
            if (!IsPrepared)
            {
                Debug.LogWarning("Unexpected: Not Prepared Repository");
                return Option<ShowcaseProductModel>.None();
            }

            var index = (int)productId;
            // 現状はproductIdをindexとして使用している
            if (0 <= index && index < showcaseProductModels.Count)
            {
                return Option<ShowcaseProductModel>.Some(showcaseProductModels[index]);
            }
            else
            {
                return Option<ShowcaseProductModel>.None();
            }
        }

        /// <summary>
        /// Products built from multi-treasure sets report TreasureEnum.Item here.
        /// </summary>
        public List<ShowcaseProductModel> GetByTreasureType(TreasureEnum targetTreasureType)
        {
            if (!IsPrepared)
            {
                Debug.LogWarning("Unexpected: Not Prepared Repository");
                return null;
            }

            return showcaseProductModels.FindAll(product => product.treasure.TreasureType == targetTreasureType);
        }

        public List<ShowcaseProductModel> GetByShopProductType(ShopProductType productType)
        {
            if (!IsPrepared)
            {
                Debug.LogWarning("Unexpected: Not Prepared Repository");
                return null;
            }

            return showcaseProductModels.FindAll(product => product.treasure.productType == productType);
        }

        /// <summary>
        /// Records list positions i rather than shopProductId, so the ids are only valid until the
        /// list is next re-sorted.
        /// </summary>
        private ShowcaseModel CreateShowcaseModel(ShopShowCaseType category)
        {
            var productIdList = new List<long>();
            for (int i = 0; i < showcaseProductModels.Count; i++)
            {
                var product = showcaseProductModels[i];
                if (product.categoryId == category)
                {
                    productIdList.Add(i);
                }
            }

            return new ShowcaseModel(category, productIdList);
        }
    }
}
