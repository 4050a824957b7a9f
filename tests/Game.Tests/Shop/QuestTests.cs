using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Quest;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class QuestTests
    {
        /// <summary>Any stage, group, area or map whose opening rests on cleared stages.</summary>
        private class Checker : IStageRequirementChecker
        {
        }

        private static void SetRecords(params StageRecordInfo[] records)
        {
            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(new List<StageRecordInfo>(records)));
        }

        [Fact]
        public void AStageOpensOnceEveryRequiredStageIsCleared()
        {
            // J9: StageBase.IsOpenedCheck hands its requirement list to this rule.
            var checker = new Checker();
            SetRecords(new StageRecordInfo(1051, false, true), new StageRecordInfo(1052, true, false));

            Assert.True(checker.IsOpened(new List<long> { 1051 }));
            Assert.False(checker.IsOpened(new List<long> { 1051, 1052 }));
            Assert.False(checker.IsOpened(new List<long> { 1053 }));
            Assert.True(checker.IsOpened(new List<long>()));
        }
    }
}
