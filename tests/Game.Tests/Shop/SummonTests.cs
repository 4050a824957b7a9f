using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Models;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class SummonTests
    {
        private const int GemType = 10;

        private static GachaModel Gacha(long id, int cost, int limitCount)
        {
            var data = new GachaData { id = id, treasureType = GemType, cost = cost, limitCount = limitCount, total = 10 };
            return new GachaModel(1, 1, data);
        }

        private static void SetGems(int gem, params GachaStatusInfo[] statuses)
        {
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(
                new UserTreasureInfo(null, 0, gem, gem, 0, new List<OwnedItemInfo>()), new List<BoostInfo>())));
            GachaStatusesCache.Instance.Set(new GachaStatusesResponseInfo(new List<GachaStatusInfo>(statuses)));
        }

        [Fact]
        public void TheDrawCountIsBoundByGemsAndByTheDrawsLeft()
        {
            // J19: the summon confirm window and draw buttons ask GachaModel how often it can be drawn.
            SetGems(250, new GachaStatusInfo(21, 4));

            Assert.Equal(1, Gacha(21, 100, 5).GetBuyableCount());
            Assert.Equal(2, Gacha(22, 100, -1).GetBuyableCount());
            Assert.Equal(2, Gacha(23, 100, 5).GetBuyableCount());
        }

        [Fact]
        public void ALimitUsedUpOrTooFewGemsMeansNoDraw()
        {
            SetGems(50, new GachaStatusInfo(21, 6));

            Assert.False(Gacha(21, 10, 5).CanBuy());
            Assert.False(Gacha(22, 100, -1).CanBuy());
            Assert.True(Gacha(23, 50, 1).CanBuy());
        }
    }
}
