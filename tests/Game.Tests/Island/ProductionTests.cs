/*
 * Checks how island production time is counted under a boost and how times and production speeds
 * are written as text. The tests use a small plant class that carries only a stockpile and the
 * seconds it takes to fill it.
 */
using System;
using Belretec.Common.Storage;
using Belretec.Island;
using Xunit;

namespace Game.Tests.Island
{
    public class ProductionTests
    {
        static readonly DateTime LastPick = new DateTime(2026, 1, 1, 12, 0, 0);

        [Fact]
        public void TimeUnderABoostCountsHalfAgainAndTheCarryOverIsAdded()
        {
            // Boosted seconds count one and a half times, so 140 become 210 and 100 become 150;
            // the first argument 5 is the carry-over, added to every result.
            var now = LastPick.AddSeconds(140);

            // Boost lasting past now: all 140 s are boosted.
            Assert.Equal(210 + 5, IslandUtility.CalcProduceSeconds(5, LastPick, now, now.AddHours(1)));
            // Boost ending 100 s after the last pick: 100 s boosted, 40 s plain.
            Assert.Equal(150 + 40 + 5, IslandUtility.CalcProduceSeconds(5, LastPick, now, LastPick.AddSeconds(100)));
            // Boost over before the last pick: nothing boosted.
            Assert.Equal(140 + 5, IslandUtility.CalcProduceSeconds(5, LastPick, now, LastPick.AddSeconds(-1)));
        }

        /// <summary>
        /// Zero parts at either end are dropped and those in between are kept: 3601 keeps its zero
        /// minutes, 7200 stops after its hours, and 90000 is one day and one hour.
        /// </summary>
        [Theory]
        [InlineData(0, "0秒")]
        [InlineData(59, "59秒")]
        [InlineData(3601, "1時間0分1秒")]
        [InlineData(7200, "2時間")]
        [InlineData(90000, "1日1時間")]
        public void TimeTextRunsFromTheFirstToTheLastPartThatIsNotZero(int seconds, string expected)
        {
            Assert.Equal(expected, IslandUtility.GetTimeText(seconds));
        }

        /// <summary>
        /// The minute is used when at least one is made a minute, then the hour, then the day: 60
        /// an hour is one a minute, 30 an hour is under one a minute so the hour is used, and zero
        /// gives an empty text; 1 and 5 come with one decimal, 20 and 30 without.
        /// </summary>
        [Theory]
        [InlineData(60, 3600, "1分間に1.0")]
        [InlineData(1200, 3600, "1分間に20")]
        [InlineData(30, 3600, "1時間に30")]
        [InlineData(5, 86400, "1日に5.0")]
        [InlineData(0, 3600, "")]
        public void ProductionSpeedIsShownInTheCoarsestUnitWithAtLeastOne(int maxStockpile, int seconds, string expected)
        {
            Assert.Equal(expected, IslandUtility.GetProductionSpeedText(new Plant(maxStockpile, seconds)));
        }

        [Fact]
        public void AdditionalSpeedIsShownInTheUnitOfTheCurrentPlant()
        {
            var plant = new Plant(60, 3600);
            var next = new Plant(120, 3600);

            // The next plant makes 60 more an hour, which is one more a minute, the unit the
            // current plant's own speed uses.
            Assert.Equal("1.0", IslandUtility.GetAdditionalProductionSpeedText(plant, next));
        }

        /// <summary>
        /// Only the stockpile and the production time vary; the treasure members return fixed
        /// values.
        /// </summary>
        class Plant : ITreasurePlant
        {
            public Plant(int maxStockpile, int secondsToProduceMax)
            {
                MaxStockpile = maxStockpile;
                SecondsToProduceMax = secondsToProduceMax;
            }

            public int SecondsToProduceMax { get; }
            public int MaxStockpile { get; }
            public int TreasureType => 0;
            public long TreasureCardId => -1;
            public long TreasureTileId => -1;
            public int TreasureItemType => -1;
        }
    }
}
