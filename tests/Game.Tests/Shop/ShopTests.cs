/*
 * Checks that buying a showcase gem pack with gold sends the chosen goods and count to the server,
 * and that the server's answer reaches both the cached user status and the showcase. The nested
 * Server is mounted on a TestServer, so the offline client routes the buy path to its Buy method,
 * which records the request and returns a preset answer. GemPack and Status build the goods and
 * status models that both the test and that answer use. The test seeds the status cache, stocks
 * the repository, buys 2 packs and plays frames until the purchase callback fires.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop;
using Belretec.Shop.Repository;
using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>
    /// The xUnit collection keeps these tests from running in parallel with others in it while they
    /// share the singleton caches.
    /// </summary>
    [Collection("Shop caches")]
    public class ShopTests
    {
        private const int GemType = (int)TreasureEnum.Gem, GoldType = (int)TreasureEnum.Gold;

        /// <summary>The purchase route of the server, keeping what it was asked to sell.</summary>
        public class Server
        {
            /// <summary>
            /// Null until a purchase reaches Buy; the test reads it afterwards to check the
            /// request.
            /// </summary>
            public ShopBuyGoodsInfo Asked;
            /// <summary>
            /// Must be set before the purchase, since Buy hands back exactly this object.
            /// </summary>
            public BuyProductResponseInfo Answer;

            [MatchURL("/api/shop/buy_product")]
            public BuyProductResponseInfo Buy(Match match, ShopBuyGoodsInfo buyInfo, DateTime clientDate)
            {
                Asked = buyInfo;
                return Answer;
            }
        }

        /// <summary>100 gems for 500 gold, at most limitCount times.</summary>
        private static ShopGoodsInfo GemPack(int limitCount)
        {
            // The 7 is the goods id that the purchase must send back, checked against the recorded
            // request.
            return new ShopGoodsInfo(7, 0, (int)ShopProductApiType.BuyItem, limitCount, "goods", "explanation", 1, (int)ShopShowCaseType.Gem, "file", true,
                new List<CostTreasureInfo> { new CostTreasureInfo(new TreasureInfo(GoldType, 0, 500, null, null, null), false) },
                new List<TreasureInfo> { new TreasureInfo(GemType, 0, 100, null, null, null) });
        }

        private static UserStatusInfo Status(int gold, int gem)
        {
            return new UserStatusInfo(new UserTreasureInfo(null, gold, gem, gem, 0, new List<OwnedItemInfo>()), new List<BoostInfo>());
        }

        [Fact]
        public void AGemPackBoughtWithGoldReachesTheStatusAndTheShowcase()
        {
            // The showcase holds the server's goods (ShowcaseModelRepository.SetProducts), and
            // ShopPurchasePopupController.Buy buys them through ShopManager.BuyProduct.
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(Status(1000, 0)));
            // Answers with 0 gold, 200 gems and the pack at a limit of 1, which the cache and the
            // showcase are expected to take over.
            var server = new Server { Answer = new BuyProductResponseInfo(Status(0, 200), new List<ShopGoodsInfo> { GemPack(1) }) };
            // User 1 is stored. The buy path has no Answers entry, so it falls through to the
            // mounted offline client.
            using var offline = TestServer.Start(1).Mount(server);
            var scene = EngineScenes.Open(ScenePath.Home);
            var repository = ShowcaseModelRepository.GetInstance(scene);
            repository.SetProducts(new List<ShopGoodsInfo> { GemPack(3) });
            // Assert.Single fails unless exactly one gem good is in the showcase.
            var pack = Assert.Single(repository.GetByTreasureType(TreasureEnum.Gem));
            Assert.True(pack.CanBuy(2));
            Assert.False(pack.CanBuy(3));
            var finished = false;

            ShopPurchasePopupController.GetInstance(scene).Buy(pack, 2, () => finished = true);
            EngineScenes.RunUntil(() => finished);

            Assert.Equal((7L, 2), (server.Asked.shopGoodsId, server.Asked.count));
            Assert.Equal(0, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gold));
            Assert.Equal(200, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            // The expected 1 matches both the answered pack and the starting limit of 3 less the 2
            // bought.
            Assert.Equal(1, Assert.Single(repository.GetByTreasureType(TreasureEnum.Gem)).purchaseLimit);
        }
    }
}
