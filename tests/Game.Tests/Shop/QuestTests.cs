/*
 * Checks when stages and areas open. IStageRequirementChecker's rule is tested against the cleared
 * stages held in StageRecordsCache. StageDataRepository is tested over a small master set, which
 * is loaded, synced and updated for difficulty 1 each time it is read. SetRecords replaces the
 * record cache, so each check sees only the records set just before it. One test covers a
 * time-limited area whose event is running, and the other an ordinary area with no event at all.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Quest;
using Game.Tests.Card;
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
            // Called with no records, it leaves the cache holding an empty list.
            StageRecordsCache.Instance.Set(new StageRecordsResponseInfo(new List<StageRecordInfo>(records)));
        }

        [Fact]
        public void AStageOpensOnceEveryRequiredStageIsCleared()
        {
            // StageBase.IsOpenedCheck hands its requirement list to this rule.
            var checker = new Checker();
            // Only a record whose third argument is true counts as cleared: 1051 does, and 1052
            // does not.
            SetRecords(new StageRecordInfo(1051, false, true), new StageRecordInfo(1052, true, false));

            Assert.True(checker.IsOpened(new List<long> { 1051 }));
            // One uncleared stage in the list is enough to keep it closed.
            Assert.False(checker.IsOpened(new List<long> { 1051, 1052 }));
            // A stage with no record at all counts as not cleared.
            Assert.False(checker.IsOpened(new List<long> { 1053 }));
            // An empty requirement list opens at once.
            Assert.True(checker.IsOpened(new List<long>()));
        }

        [Fact]
        public void OnTheStageTreeAStageOpensOnceItsRequiredStageIsCleared()
        {
            // StageUIRoot.Show loads the stage tree of the mode, syncs it and updates it for the difficulty.
            CardMaster.SetMaster<StageMapStorage, StageMapData>(new StageMapData { id = 1, questModeId = (int)QuestMode.Normal, enabled = true, clearScenarioId = -1 });
            CardMaster.SetMaster<StageAreaStorage, StageAreaData>(new StageAreaData { id = 10, mapId = 1, stageType = (int)StageType.Limited, enabled = true, startScenarioId = -1, clearScenarioId = -1 });
            CardMaster.SetMaster<StageGroupStorage, StageGroupData>(
                new StageGroupData { id = 100, areaId = 10, clearScenarioId = -1 }, new StageGroupData { id = 101, areaId = 10, clearScenarioId = -1 });
            CardMaster.SetMaster<StageStorage, StageData>(
                new StageData { id = 1001, groupId = 100, difficulty = 1 }, new StageData { id = 1002, groupId = 101, difficulty = 1 });
            CardMaster.SetMaster<StageRequirementStorage, StageRequirementData>(new StageRequirementData { id = 1, stageId = 1002, openStageId = 1001 });
            // The other requirement masters are loaded empty, so only the stage requirement can
            // keep anything closed.
            CardMaster.SetMaster<StageGroupRequirementStorage, StageGroupRequirementData>();
            CardMaster.SetMaster<StageAreaRequirementStorage, StageAreaRequirementData>();
            CardMaster.SetMaster<StageMapDifficultyRequirementStorage, StageMapDifficultyRequirementData>();
            EngineScenes.Open(ScenePath.Quest);
            // The area is the event's quest. No one is logged in, so the sync's batch call asks for
            // nothing and the caches keep the server's answers the test sets.
            AllEventsCache.Instance.Set(new AllEventsResponseInfo(new AllEventInfo(
                new List<EventInfo> { new EventInfo(5, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1), 0) }, new List<BannerInfo>(), new List<EffectInfo>(),
                new List<BattleEventInfo>(), new List<LimitedQuestInfo> { new LimitedQuestInfo(1, 5, 10, 100, 1001) }, new List<LimitedGachaInfo>())));
            var repository = StageDataRepository.Instance;

            // The repository is loaded, synced and updated on every call, so each read reflects
            // the records set just before it. The update uses difficulty 1, the difficulty of both
            // stages.
            Func<long, bool> isOpened = stageId =>
            {
                repository.LoadAllStage(QuestMode.Normal);
                var synced = false;
                repository.Sync().Execute(() => synced = true);
                EngineScenes.RunUntil(() => synced);
                repository.UpdateState(1).Execute();
                return repository.GetIndex(stageId).Get().stage.isOpened;
            };

            // A record whose third argument is false leaves 1001 uncleared.
            SetRecords(new StageRecordInfo(1001, true, false));
            Assert.True(isOpened(1001));
            // Stage 1002 stays closed while its required stage is uncleared.
            Assert.False(isOpened(1002));

            SetRecords(new StageRecordInfo(1001, false, true));
            // Once 1001 counts as cleared, 1002 opens.
            Assert.True(isOpened(1002));
            // The limited area is open as well, with its event running.
            Assert.True(repository.GetMap(1).Get().areaList[0].isOpened);
        }

        [Fact]
        public void AnAreaOutsideTheEventsOpensWithNoLimitedQuestNamingIt()
        {
            // Only a time-limited area (stage type 2) waits for the event's limited quest list.
            CardMaster.SetMaster<StageMapStorage, StageMapData>(new StageMapData { id = 1, questModeId = (int)QuestMode.Normal, enabled = true, clearScenarioId = -1 });
            // A normal area, unlike the limited one in the test above.
            CardMaster.SetMaster<StageAreaStorage, StageAreaData>(new StageAreaData { id = 10, mapId = 1, stageType = (int)StageType.Normal, enabled = true, startScenarioId = -1, clearScenarioId = -1 });
            CardMaster.SetMaster<StageGroupStorage, StageGroupData>(new StageGroupData { id = 100, areaId = 10, clearScenarioId = -1 });
            CardMaster.SetMaster<StageStorage, StageData>(new StageData { id = 1001, groupId = 100, difficulty = 1 });
            CardMaster.SetMaster<StageRequirementStorage, StageRequirementData>();
            CardMaster.SetMaster<StageGroupRequirementStorage, StageGroupRequirementData>();
            CardMaster.SetMaster<StageAreaRequirementStorage, StageAreaRequirementData>();
            CardMaster.SetMaster<StageMapDifficultyRequirementStorage, StageMapDifficultyRequirementData>();
            EngineScenes.Open(ScenePath.Quest);
            // No events and no limited quests are loaded.
            AllEventsCache.Instance.Set(new AllEventsResponseInfo(new AllEventInfo(new List<EventInfo>(), new List<BannerInfo>(), new List<EffectInfo>(),
                new List<BattleEventInfo>(), new List<LimitedQuestInfo>(), new List<LimitedGachaInfo>())));
            // No stage has a record, so nothing counts as cleared.
            SetRecords();
            var repository = StageDataRepository.Instance;

            repository.LoadAllStage(QuestMode.Normal);
            var synced = false;
            repository.Sync().Execute(() => synced = true);
            EngineScenes.RunUntil(() => synced);
            repository.UpdateState(1).Execute();

            // With no requirements and a normal stage type, both the area and its stage open.
            Assert.True(repository.GetMap(1).Get().areaList[0].isOpened);
            Assert.True(repository.GetIndex(1001).Get().stage.isOpened);
        }
    }
}
