using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class ShopTests
    {
        private const int GemType = 10, GoldType = 11;

        private static ShopGoodsInfo Goods(int apiType, TreasureInfo cost, params TreasureInfo[] treasures)
        {
            return new ShopGoodsInfo(7, 0, apiType, 0, "goods", "explanation", 1, (int)ShopShowCaseType.Gem, "file", true,
                new List<CostTreasureInfo> { new CostTreasureInfo(cost, false) }, new List<TreasureInfo>(treasures));
        }

        private static TreasureInfo Treasure(int type, int quantity)
        {
            return new TreasureInfo(type, 0, quantity, null, null, null);
        }

        private static void SetGold(int gold)
        {
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(
                new UserTreasureInfo(null, gold, 0, 0, 0, new List<OwnedItemInfo>()), new List<BoostInfo>())));
        }

        [Fact]
        public void AGemPackForGoldIsBoughtAsAGameResource()
        {
            // J20: ShopPurchasePopupController.Buy picks the API by the product's apiType.
            SetGold(1000);
            var model = new ShowcaseProductModel(Goods((int)ShopProductApiType.BuyItem, Treasure(GoldType, 500), Treasure(GemType, 100)));

            Assert.Equal(ShopProductAPIType.GameResource, model.apiType);
            Assert.Equal(ShopProductType.Gem, model.treasure.productType);
            Assert.True(model.CanBuy(2));
            Assert.False(model.CanBuy(3));
        }

        [Fact]
        public void ACardSlotExtensionCostsSixtyGemsAndIsBoughtOneAtATime()
        {
            var model = new ShowcaseProductModel(Goods((int)ShopProductApiType.AddExtendMaxOwnedCard, Treasure(GoldType, 1)));

            Assert.Equal(ShopProductAPIType.ExtendOwnedCardsMax, model.apiType);
            Assert.Equal(ShopProductType.ExtendMaxOwnedCardsLimit, model.treasure.productType);
            Assert.Equal(TreasureEnum.Gem, model.price.treasureType);
            Assert.Equal(60, model.price.quantity);
            Assert.Equal(1, model.PurchasableCount);
        }
    }
}
