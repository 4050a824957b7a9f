using System.Collections.Generic;
using Belretec.Battle;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Xunit;

namespace Game.Tests.Battle
{
    public class BattleResultTests
    {
        [Fact]
        public void AVersusResultCountsTheEventPointsThisBattleAdded()
        {
            // During a battle event the result carries each event's total points; the result
            // screen shows what this battle added to the records read before it.
            var response = new ResultResponseInfo
            {
                result = (int)BattleResultType.Win,
                addedExp = 40,
                addedRate = 12,
                reward = new BattleRewardInfo { treasureInfos = new List<RewardTreasureInfo>() },
                eventPoints = new List<BattleEventRecordInfo>
                {
                    new BattleEventRecordInfo(1, 100, 150),
                    new BattleEventRecordInfo(2, 200, 30),
                },
            };
            var before = new List<BattleEventRecordInfo> { new BattleEventRecordInfo(1, 100, 120) };

            var model = new BattleResultModel(response, before);

            Assert.Equal(BattleResultType.Win, model.result);
            Assert.Equal(12, model.addedRate);
            Assert.True(model.isMultiPlayerBattle);
            Assert.False(model.firstReward.IsDefined);
            Assert.Equal(new[] { 30, 30 }, model.addedEventPoints.ConvertAll(p => p.point));
            Assert.Equal(new long[] { 100, 200 }, model.addedEventPoints.ConvertAll(p => p.eventId));
        }

        [Fact]
        public void ALossByKillCountCountsAsALoss()
        {
            // The server reports a loss by the number of captains killed as 200 to 202.
            Assert.True(BattleResult.Lose((int)BattleResultType.LoseInKill1));
        }
    }
}
