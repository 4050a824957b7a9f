/*
 * Tests two cached lookups. The first is how LeagueStorage places a rate among four leagues that
 * start at 0, 5, 10 and 20, with the first one for beginners. The second is how StageRecordsCache
 * decides, from one stage's record, whether versus mode is open. Both tests write shared static
 * storage.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using Xunit;

namespace Game.Tests.Battle
{
    [Collection("Shop caches")]
    public class LeagueTests
    {
        /// <summary>
        /// Only the id, lower bound and beginner flag matter to these lookups; every league gets
        /// the same turn time.
        /// </summary>
        private static LeagueData League(long id, int lowerBoundRate, bool isBeginner = false)
        {
            return new LeagueData { id = id, lowerBoundRate = lowerBoundRate, isBeginner = isBeginner, turnTime = 20 };
        }

        [Fact]
        public void TheRateFindsItsLeagueAndWhetherTheNextBattleMovesIt()
        {
            // The battle entrance's league plate and the league report read the league from the rate.
            CardMaster.SetMaster<LeagueStorage, LeagueData>(League(1, 0, true), League(2, 5), League(3, 10), League(4, 20));
            var leagues = LeagueStorage.Instance;

            // A rate belongs to the highest league whose lower bound it reaches: 4 gives league 1,
            // 5 gives 2, 19 gives 3 and 25 gives 4.
            Assert.Equal(new[] { 1, 2, 3, 3, 4 }, new[] { leagues.GetLeague(4), leagues.GetLeague(5), leagues.GetLeague(10), leagues.GetLeague(19), leagues.GetLeague(25) });
            // Rate 7 lies 2 above league 2's lower bound of 5.
            Assert.Equal(2, leagues.GetRateInCurrentLeague(7));
            Assert.Equal(9, leagues.GetMaxNextRate(13));

            Assert.True(leagues.IsLikelyPromotion(9));
            Assert.False(leagues.IsLikelyPromotion(8));
            // Rate 25 is already in the top league, so there is nothing to be promoted to.
            Assert.False(leagues.IsLikelyPromotion(25));

            // Rate 10 sits exactly on league 3's lower bound, while 11 is one above it.
            Assert.True(leagues.IsLikelyDemotion(10));
            Assert.False(leagues.IsLikelyDemotion(11));
            // The league below the second one is for beginners, who are not sent back to it.
            Assert.False(leagues.IsLikelyDemotion(5));
        }

        [Fact]
        public void VersusOpensOnceItsOpeningStageIsCleared()
        {
            // VersusButtonKeeper shows the versus buttons from the stage records.
            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(new List<StageRecordInfo> { new StageRecordInfo(1031, true, false) }));
            // Stage 1031's record keeps versus closed with its flags as (true, false), and opens
            // it when they are (false, true).
            Assert.False(StageRecordsCache.Instance.IsVersusModeOpened());

            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(new List<StageRecordInfo> { new StageRecordInfo(1031, false, true) }));
            Assert.True(StageRecordsCache.Instance.IsVersusModeOpened());
        }
    }
}
