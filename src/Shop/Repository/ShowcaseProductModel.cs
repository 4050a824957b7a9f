/*
 * Builds shop view models from two kinds of input: server shop goods and real-money payment items.
 * Each ShowcaseProductModel pairs a treasure model, for what the buyer receives, with a price
 * model, for what it costs. Payment items are always modelled as gems paid for with real money.
 * StockableCount, PurchasableCount and CanBuy read the user caches each time they are accessed.
 * Together they cap the quantity by storage room and purchase limits, and check the balance
 * against the price times the quantity.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;

namespace Belretec.Shop.Repository
{
    /// <summary>
    /// Describes what a product grants: a product type, a treasure type, a quantity and the raw
    /// treasure list.
    /// </summary>
    public class ShopProductTreasureModel
    {
        public ShopProductType productType;
        public TreasureEnum TreasureType;
        public int quantity;
        public List<TreasureInfo> treasures;
        public ShopProductTreasureModel(ShopGoodsInfo shopGoodsInfo)
        {
            // Checked before the treasure list is read, so card-extension goods need no treasures.
            // treasures is left null for them.
            if(shopGoodsInfo.shopProductApiType == (int)ShopProductApiType.AddExtendMaxOwnedCard)
            {
                productType = ShopProductType.ExtendMaxOwnedCardsLimit;
                TreasureType = TreasureEnum.Item;
                treasures = null;
                quantity = 1;
                return;
            }

            // The assertion only logs. If the list is empty, treasure[0] below throws.
            Debug.AssertFormat(shopGoodsInfo.treasure.Count != 0, "Unexpected. ShopGoodsInfo.treasure.Count == 0");

            // Goods with several treasures become a Set with quantity 1 and keep the full list.
            if (shopGoodsInfo.treasure.Count > 1)
            {
                productType = ShopProductType.Set;
                TreasureType = TreasureEnum.Item;
                quantity = 1;
                treasures = shopGoodsInfo.treasure;
                return;
            }

            TreasureType = (TreasureEnum)shopGoodsInfo.treasure[0].TreasureType;
            // Treasure types not listed leave productType at its default value.
            switch (TreasureType)
            {
                case TreasureEnum.Card:
                    productType = ShopProductType.Card;
                    break;
                case TreasureEnum.Island:
                    productType = ShopProductType.Island;
                    break;
                case TreasureEnum.Item:
                    productType = ShopProductType.Item;
                    break;
                case TreasureEnum.Gold:
                    productType = ShopProductType.Gold;
                    break;
                case TreasureEnum.Gem:
                    productType = ShopProductType.Gem;
                    break;
                case TreasureEnum.Ration:
                    productType = ShopProductType.Ration;
                    break;
            }
            treasures = shopGoodsInfo.treasure;
            quantity = shopGoodsInfo.treasure[0].quantity;
        }

        /// <summary>
        /// Models a payment item as a single gem treasure whose quantity is the item's gem count.
        /// </summary>
        public ShopProductTreasureModel(PaymentItemInfo paymentItemInfo)
        {
            productType = ShopProductType.Gem;
            TreasureType = TreasureEnum.Gem;
            treasures = new List<TreasureInfo>() { new TreasureInfo(10, 0, paymentItemInfo.gem, null, null, null) };
            quantity = paymentItemInfo.gem;
        }
    }

    /// <summary>
    /// Describes what a product costs: currency or treasure type, amount, and whether only paid
    /// gems count.
    /// </summary>
    public class ShopProductPriceModel
    {
        private const string RealMoneyIconPath = "";
        private const string TreasureIconDir = "/";
        private const string GemIconPath = "/Gem";
        private const string GoldIconPath = "/Gold";
        private const string RationIconPath = "/Ration";
        private const string ItemIconPath = "/Item";

        /// <summary>
        /// The unit label shown for real-money prices.
        /// </summary>
        private const string MoneyClassifier = "円";

        public TreasureEnum treasureType;
        public int itemType;
        public int quantity;
        public bool isRealMoney;
        public bool isPaidGem;
        public string priceText;

        /// <summary>
        /// Reads only cost[0], so an empty cost list throws. Only BuyItem and AddExtendMaxOwnedCard
        /// set the type and amount, and the card extension always costs 60 gems whatever the server
        /// cost says.
        /// </summary>
        public ShopProductPriceModel(ShopGoodsInfo shopGoodsInfo)
        {
            var cost = shopGoodsInfo.cost[0];
            switch ((ShopProductApiType)shopGoodsInfo.shopProductApiType)
            {
                case ShopProductApiType.BuyItem:
                    treasureType = (TreasureEnum)cost.cost.TreasureType;
                    quantity = cost.cost.quantity;
                    break;

                case ShopProductApiType.AddExtendMaxOwnedCard:
                    treasureType = TreasureEnum.Gem;
                    quantity = 60;
                    break;
            }

            isRealMoney = false;
            isPaidGem = cost.isOnlyPaidGem;

            // itemType is set only for item costs and is 0 otherwise; CanBuy looks up owned items
            // by it.
            if (cost.cost.IsItem)
            {
                itemType = cost.cost.itemDetail.itemType;
            }
        }

        /// <summary>
        /// quantity holds the store-derived price, and treasureType stays at its default because
        /// PriceIconPath and Classifer branch on isRealMoney first.
        /// </summary>
        public ShopProductPriceModel(PaymentItemInfo paymentItemInfo)
        {
            quantity = paymentItemInfo.price;
            isRealMoney = true;
            isPaidGem = false;
        }

        public string PriceIconPath
        {
            get
            {
                if (isRealMoney)
                {
                    return string.Empty;
                }
                else
                {
                    switch (treasureType)
                    {
                        case TreasureEnum.Gem:
                            return GemIconPath;
                        case TreasureEnum.Gold:
                            return GoldIconPath;
                        case TreasureEnum.Ration:
                            return RationIconPath;
                        case TreasureEnum.Item:
                            return ItemIconPath;
                        default:
                            Debug.LogError("unexpected treasureType");
                            return string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Real-money prices use the currency unit; all others use the treasure type's own
        /// classifier.
        /// </summary>
        public string Classifer => isRealMoney ? MoneyClassifier : treasureType.Classifier();
    }

    /// <summary>
    /// A merged shop entry; a null paymentItemInfo marks it as shop goods, and the repository
    /// relies on that to split the two sources.
    /// </summary>
    public class ShowcaseProductModel
    {
        public long shopProductId;
        public string name;
        public string imagePath;
        public string explanation;
        public ShopShowCaseType categoryId; 
        public long sortingOrder;
        public bool isEnable;
        public ShopProductAPIType apiType;

        public ShopProductTreasureModel treasure;

        public ShopProductPriceModel price;

        public int purchaseLimit;

        public PaymentItemInfo paymentItemInfo;

        public ShowcaseProductModel(ShopGoodsInfo shopGoodsInfo)
        {
            {
                // Every api type other than BuyItem is treated as a card-limit extension.
                apiType = shopGoodsInfo.shopProductApiType == (int)ShopProductApiType.BuyItem ? ShopProductAPIType.Buy : ShopProductAPIType.ExtendOwnedCardsMax;
            }
            shopProductId = shopGoodsInfo.id;
            name = shopGoodsInfo.name;
            imagePath = shopGoodsInfo.IconImagePath;
            explanation = shopGoodsInfo.explanation;
            categoryId = (ShopShowCaseType)shopGoodsInfo.showcaseId;
            sortingOrder = shopGoodsInfo.sortingOrder;
            isEnable = true;
            treasure = new ShopProductTreasureModel(shopGoodsInfo);
            price = new ShopProductPriceModel(shopGoodsInfo);
            purchaseLimit = shopGoodsInfo.limitCount;
            paymentItemInfo = null;
        }

        /// <summary>
        /// id is the item's position in the server payment list and also sets its sortingOrder.
        /// </summary>
        public ShowcaseProductModel(PaymentItemInfo paymentItemInfo, long id)
        {
            apiType = ShopProductAPIType.RealMoney;
            shopProductId = id;
            name = paymentItemInfo.Name;
            imagePath = paymentItemInfo.IconImagePath;
            explanation = paymentItemInfo.Explanation;
            // Every real-money item is placed in the Gem showcase.
            categoryId = ShopShowCaseType.Gem;
            sortingOrder = id;
            isEnable = paymentItemInfo.isEnable;
            treasure = new ShopProductTreasureModel(paymentItemInfo);
            price = new ShopProductPriceModel(paymentItemInfo);

            // Never consulted for real-money items, because PurchasableCount returns 1 first.
            purchaseLimit = 0;

            this.paymentItemInfo = paymentItemInfo;
        }

        /// <summary>
        /// Returns how many more units fit under storage limits.
        /// </summary>
        public int StockableCount
        {
            get
            {
                if (apiType == ShopProductAPIType.ExtendOwnedCardsMax)
                {
                    var userInfo = UserInfoCache.Instance.SafeGet();
                    // For example, maxOwnedCard 900 gives (1000 - 900) / 20 = 5. Without a user
                    // cache the value is 1000, giving 0.
                    var extendable = userInfo.Map(ui => ui.userInfo.maxOwnedCard).GetOrElse(1000);
                    return (1000 - extendable) / 20;
                }
                else
                {
                    // Starts at 100, and each treasure can only lower the value, so the result is
                    // the tightest cap across all treasures.
                    var stockable = 100;
                    for (int i = 0; i < treasure.treasures.Count; i++)
                    {
                        var tr = treasure.treasures[i];
                        var s = stockable;
                        if (tr.IsGem || tr.IsGold)
                        {
                            float hasTreasure = UserStatusCache.Instance.GetTreausreByEnum((TreasureEnum)tr.treasureType);
                            float maxStock = tr.treasureType == (int)TreasureEnum.Gem ? 9999999 : 999999999;
                            // Rounds up. For example, 999,999,000 gold held and a quantity of 500
                            // gives ceil(999 / 500) = 2.
                            s = (int)Mathf.Ceil((maxStock - hasTreasure) / tr.quantity);
                        }
                        else if (tr.IsItem)
                        {
                            var itemStorageOpt = ItemStorage.Instance.GetDataByItemType(tr.itemDetail.itemType);
                            if (itemStorageOpt.IsDefined)
                            {
                                var itemStorage = itemStorageOpt.Get();
                                // Integer division of the free room by the per-unit quantity. If
                                // the item's storage data is missing, s stays at the running cap.
                                s = Mathf.Min(stockable, (itemStorage.maxStock - itemStorage.OwnedQuantity) / tr.quantity);
                            }
                        }
                        else if (tr.IsRation)
                        {
                            s = 1;
                        }
                        else if (tr.IsCard || tr.IsIsland)
                        {
                            // Cards and islands leave s unchanged, so they do not lower the cap.
                            Debug.LogWarning("Unimplemented product type");
                        }
                        else
                        {
                            Debug.LogWarning("Unexpected product type");
                        }

                        stockable = Mathf.Min(stockable, s);
                    }
                    return stockable;
                }
            }
        }

        /// <summary>
        /// Real-money and card-extension products always return 1. For others, a purchaseLimit of 0
        /// means 99, then the stock cap applies; for example, limit 0 with a stock of 40 gives 40.
        /// </summary>
        public int PurchasableCount
        {
            get
            {
                if (apiType == ShopProductAPIType.RealMoney)
                {
                    return 1;
                }

                if(apiType == ShopProductAPIType.ExtendOwnedCardsMax)
                {
                    return 1;
                }

                var limit = purchaseLimit != 0 ? purchaseLimit : 99; // 現状のデザインだと2桁まで（99）しか表示できないので
                limit = Mathf.Min(limit, StockableCount);

                return limit;
            }
        }

        public bool IsMaxStockOverflow(int quantity)
        {
            return quantity > StockableCount;
        }

        /// <summary>
        /// 現在の所持トレジャーから購入できるかどうかを判定
        /// </summary>
        public bool CanBuy(int quantity)
        {
            // Real-money prices skip all balance checks.
            if (price.isRealMoney)
            {
                return true;
            }

            var userStatusOpt = UserStatusCache.Instance.SafeGet().Map(us => us.userStatusInfo.userTreasureInfo);
            // Without a user status cache nothing can be bought.
            if(userStatusOpt.IsEmpty)
            {
                Debug.LogWarning("UserStatusCache is None");
                return false;
            }
            switch (price.treasureType)
            {
                case TreasureEnum.Gem:
                    // Paid-only costs are checked against paidGem and others against gem; for
                    // example, a price of 60 with quantity 2 needs 120.
                    int gem = price.isPaidGem ? userStatusOpt.Get().paidGem : userStatusOpt.Get().gem;
                    return gem >= price.quantity * quantity;

                case TreasureEnum.Gold:
                case TreasureEnum.Ration:
                    return userStatusOpt.Get().HasTreasureByEnum(price.treasureType, price.quantity * quantity);

                case TreasureEnum.Item:
                    // If the owned item is missing, the case breaks out and the method returns
                    // false.
                    var ownedItemOpt = OwnedItemsCache.Instance.GetById(price.itemType);
                    if (!ownedItemOpt.IsEmpty)
                    {
                        return ownedItemOpt.Get().quantity >= quantity;
                    }
                    break;

                case TreasureEnum.Card:
                case TreasureEnum.Island:
                    Debug.LogWarning("Unimplemented");
                    return false;

                default:
                    Debug.Log($"unexpected treasureEnum {price.treasureType}");
                    break;
            }
            return false;
        }
    }
}
