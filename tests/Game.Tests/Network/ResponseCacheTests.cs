/*
 * Checks that a response's UpdateCache writes what it carries into the shared caches. Sale and
 * draw statuses go to UserStatusCache, the draw's gacha counts to GachaStatusesCache, and a versus
 * result's event records to BattleEventRecordsCache. Each test first seeds every cache through
 * LoadCaches, then calls UpdateCache on a built response and reads the cached values back.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Xunit;

namespace Game.Tests.Network
{
    [Collection("Shop caches")]
    public class ResponseCacheTests
    {
        private static UserStatusInfo Status(int gold, int gem)
        {
            // The gem count is passed as two arguments, so Status(400, 20) puts 20 into both.
            return new UserStatusInfo(new UserTreasureInfo(null, gold, gem, gem, 0, new List<OwnedItemInfo>()), new List<BoostInfo>());
        }

        private static void LoadCaches()
        {
            // What the Home screen has loaded before any of these calls can be made.
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(Status(100, 50)));
            GachaStatusesCache.Instance.Set(new GachaStatusesResponseInfo(new List<GachaStatusInfo>()));
            OwnedTilesCache.Instance.Set(new OwnedTilesResponseInfo(new List<OwnedTileInfo>(), new List<OwnedTilePositionInfo>()));
            BattleEventRecordsCache.Instance.Set(new BattleEventRecordsResponseInfo(new List<BattleEventRecordInfo>()));
        }

        [Fact]
        public void ASaleAndADrawBringTheCurrencyAndTheGachaCountIntoTheCaches()
        {
            LoadCaches();

            // UserCardManager.SellEnumerator, on success.
            new SellResponseInfo(Status(400, 50)).UpdateCache();
            // The assertion expects 400, not 500: the cached gold of 100 is replaced by the sale's
            // status rather than added to.
            Assert.Equal(400, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gold));

            // GachaManager.DrawGachaEnumerator, on success.
            var draw = new DrawGachaResponseInfo(new GachaTreasureInfo(new List<RewardTreasureInfo>()),
                new List<GachaStatusInfo> { new GachaStatusInfo(7, 1) }, Status(400, 20));
            draw.UpdateCache();
            // Gems drop from 50 to 20, taken from the draw's status.
            Assert.Equal(20, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            // Gacha 7 was not in the empty list seeded, yet it reads back with the draw's count of
            // 1.
            Assert.Equal(1, GachaStatusesCache.Instance.SafeGetById(7).Get().count);
        }

        [Fact]
        public void AVersusResultBringsTheEventPointsIntoTheCache()
        {
            LoadCaches();

            // BattleRestManager.BattleResultReceiveEnumerator, on success.
            var result = new ResultResponseInfo(1, 10, 15, new BattleRewardInfo(new List<RewardTreasureInfo>()),
                new List<BattleEventRecordInfo> { new BattleEventRecordInfo(3, 30, 120) }, new List<OwnedCardInfo>());
            result.UpdateCache();

            // Event 30 was absent from the seeded empty records, so its 120 points can only come
            // from the result's record.
            Assert.Equal(120, BattleEventRecordsCache.Instance.GetAll().Single(r => r.eventId == 30).point);
        }
    }
}
