/*
 * Checks the mission screen's tab filtering, a reward claim through the offline server, and the
 * daily deadline. The constructor loads master data for four missions and a status for each into
 * MissionStatusCache, so every test starts from that same set. The nested Server is mounted on
 * TestServer: its claim route records the ids it receives and returns whatever answer the test
 * prepared. The claim test then compares the cache updates and the reward counts with that answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Mission;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.PresentBox;
using Game.Tests.Card;
using UnityEngine;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class MissionTests
    {
        /// <summary>
        /// Once is the Normal frequency.
        /// </summary>
        private const int Daily = MissionFrequencyTypeNumber.Daily, Once = MissionFrequencyTypeNumber.Normal;

        /// <summary>The claim route of the server, keeping the mission statuses claimed.</summary>
        public class Server
        {
            /// <summary>
            /// Stays null until a claim reaches the route.
            /// </summary>
            public long[] Claimed;
            /// <summary>
            /// Returned as is, so a test sets it before making the claim.
            /// </summary>
            public MissionRewardReceivesResponseInfo Answer;

            [MatchURL("/api/mission/mission_reward_receives")]
            public MissionRewardReceivesResponseInfo Receive(long[] missionStatusIds)
            {
                Claimed = missionStatusIds;
                return Answer;
            }
        }

        /// <summary>
        /// Missions 40 and 43 are daily, 41 and 42 once only; each has one requirement (its id times ten, a quota
        /// of 3) and one reward (50 gems for 40, 1000 gold for the others). Status 1 has met mission 40's quota,
        /// 2 is under way on 41, 3 has received 42 and 4 has failed 43.
        /// </summary>
        public MissionTests()
        {
            // Each mission's sortingOrder is its id, and its title is "mission" followed by the
            // id.
            var missions = new[] { (id: 40L, frequency: Daily), (id: 41L, frequency: Once), (id: 42L, frequency: Once), (id: 43L, frequency: Daily) };
            CardMaster.SetMaster<MissionStorage, MissionData>(missions.Select(m => new MissionData { id = m.id, sortingOrder = m.id, missionFrequencyType = m.frequency, title = "mission" + m.id }).ToArray());
            // Requirement ids are the mission id times ten, so 400 and 410 match the progress
            // entries of statuses 1 and 2.
            CardMaster.SetMaster<MissionRequireStorage, MissionRequireData>(missions.Select(m => new MissionRequireData { id = m.id * 10, missionId = m.id, quota = 3 }).ToArray());
            CardMaster.SetMaster<MissionRewardStorage, MissionRewardData>(missions.Select(m => new MissionRewardData { id = m.id * 10, missionId = m.id,
                treasureType = (int)(m.id == 40 ? TreasureEnum.Gem : TreasureEnum.Gold), quantity = m.id == 40 ? 50 : 1000 }).ToArray());
            // Status 1 has progress 3 against a quota of 3 and counts as completed; status 2 has 2
            // of 3 and is still under way.
            MissionStatusCache.Instance.Set(new StatusesResponseInfo(new List<MissionStatusInfo>
            {
                new MissionStatusInfo(1, 40, (int)MissionStatusType.UnderChallenge, new List<MissionProgressInfo> { new MissionProgressInfo(400, 3) }),
                new MissionStatusInfo(2, 41, (int)MissionStatusType.UnderChallenge, new List<MissionProgressInfo> { new MissionProgressInfo(410, 2) }),
                new MissionStatusInfo(3, 42, (int)MissionStatusType.Received, new List<MissionProgressInfo>()),
                new MissionStatusInfo(4, 43, (int)MissionStatusType.Fail, new List<MissionProgressInfo>()),
            }));
        }

        [Fact]
        public void TheListOpensOnTheMissionsToClaimAndOnlyCompletedOnesAreClaimable()
        {
            // MissionUIVariables picks the tabs and lists the missions; the page's claim button takes the
            // completed ones (MissionUINormalState.ClickGetRewardsOnPageButton).
            var variables = new GameObject("mission").AddComponent<MissionUIVariables>();
            variables.Init();

            // The list opens on the challenge tab for periodic missions.
            Assert.Equal(SelectingMissionStatus.Challenge, variables.MissionStatus.Value);
            Assert.Equal(SelectingMissionFrequency.Periodic, variables.MissionFrequency.Value);
            var shown = variables.ComputeFilteredAndSortedMissionInfos().ToList();
            // Only the daily missions' statuses, 1 and 4, show. Status 1 reads as Completed, and
            // status 4, failed on the server, still reads as Challenge.
            Assert.Equal(new long[] { 1, 4 }, shown.Select(info => info.id));
            Assert.Equal(new[] { MissionStatusTypeOnClient.Completed, MissionStatusTypeOnClient.Challenge }, shown.Select(info => info.StatusOnClient));

            // On the once tab, status 3 is left out because it has been received, which leaves
            // status 2.
            variables.MissionFrequency.SetValue(SelectingMissionFrequency.Once);
            Assert.Equal(new long[] { 2 }, variables.ComputeFilteredAndSortedMissionInfos().Select(info => info.id));
            variables.MissionStatus.SetValue(SelectingMissionStatus.Received);
            // Switching to the received tab under once shows status 3.
            Assert.Equal(new long[] { 3 }, variables.ComputeFilteredAndSortedMissionInfos().Select(info => info.id));
            // Destroyed so the component does not stay in the scene for later tests.
            UnityEngine.Object.DestroyImmediate(variables.gameObject);
        }

        [Fact]
        public void AClaimedRewardReachesTheTreasureAndIsCountedAsReceivedInFull()
        {
            // The claim goes through MissionManager.MissionRewardReceivesEnumerator; the result screen counts
            // the master's rewards against the answer's to tell whether some went to the present box.
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(
                new UserTreasureInfo(null, 0, 100, 100, 0, new List<OwnedItemInfo>()), new List<BoostInfo>())));
            OwnedItemsCache.Instance.Set(new OwnedItemsResponseInfo(new List<OwnedItemInfo>()));
            // A reward of 50 gems, matching mission 40's master reward.
            var gems = new RewardTreasureInfo(new TreasureInfo((int)TreasureEnum.Gem, 0, 50, null, null, null), false, null, null);
            var server = new Server
            {
                Answer = new MissionRewardReceivesResponseInfo(new MissionRewardInfo(new List<RewardTreasureInfo> { gems }),
                    new UserTreasureInfo(null, 0, 150, 150, 0, new List<OwnedItemInfo> { new OwnedItemInfo((int)ItemType.AddExp1, 2) })),
            };
            // The mount is disposed when the test method ends.
            using var offline = TestServer.Start(1).Mount(server);
            MissionRewardReceivesResponseInfo answer = null;

            // EngineScenes.Run drives the enumerator to its end; the callback keeps the answer for
            // the counting below.
            EngineScenes.Run(NetworkMaster.Instance.MissionManager.MissionRewardReceivesEnumerator(new List<long> { 1 }, result => answer = result.Result));

            // The ids handed to the enumerator reach the server unchanged.
            Assert.Equal(new long[] { 1 }, server.Claimed);
            // Gems go from 100 to 150, the figure in the answer's treasure.
            Assert.Equal(150, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            // The answer's treasure carries two AddExp1 items, which land in the empty item cache.
            Assert.Equal(2, OwnedItemsCache.Instance.SafeGetById((int)ItemType.AddExp1).Get().quantity);
            // Counted from the master's rewards for status 1, which is mission 40 and its 50 gems.
            var counted = ReceiptResultUICanvas.ComputeMissionRewardCounts(new long[] { 1 });
            Assert.Equal(50, counted[PresentType.Gem]);
            // Equal counts from the master and from the answer mean no reward went to the present
            // box.
            Assert.Equal(counted, ReceiptResultUICanvas.ComputeMissionRewardCountsWithoutPresent(answer.rewards));
        }

        [Theory]
        [InlineData(2026, 5, 1, 3, 59, 2026, 5, 1)]
        [InlineData(2026, 5, 1, 4, 0, 2026, 5, 2)]
        [InlineData(2026, 12, 31, 23, 30, 2027, 1, 1)]
        public void DailyMissionsEndAtTheNextFourOClock(int y, int mo, int d, int h, int mi, int ey, int emo, int ed)
        {
            // Every case uses 30 seconds past the minute. At 03:59:30 the limit is 04:00 that day;
            // at 04:00:30 it is 04:00 the next day. At 23:30 on 31 December it rolls over to 1
            // January of the next year.
            var limit = MissionUIRoot.GetDailyMissionLimitTime(new DateTime(y, mo, d, h, mi, 30));

            Assert.Equal(new DateTime(ey, emo, ed, 4, 0, 0), limit);
        }
    }
}
