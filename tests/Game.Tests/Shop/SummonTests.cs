/*
 * Tests the summon flow of the shop against cached player state and fake servers. SetGems fills
 * the user-status and gacha-status caches that GachaModel reads, and Server counts the draw
 * requests that reach the draw route. Scene tests open a scene, attach the summon entrance or
 * effect components and pump the engine until they settle. Because these caches are shared
 * singletons, tests that read them set them first.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Home;
using Belretec.Summon;
using Belretec.Summon.Effect;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Summon.UI.Entrance;
using Belretec.Summon.UI.Models;
using Elrezo.Concurrent;
using Game.Tests.Card;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>
    /// Shares the collection with the API tests so the shared caches and NetworkMaster are never
    /// touched by both at once.
    /// </summary>
    [Collection("Shop caches")]
    public class SummonTests
    {
        private const int GemType = (int)TreasureEnum.Gem;

        /// <summary>The draw route of the server, counting the draws it was asked for.</summary>
        public class Server
        {
            /// <summary>
            /// Incremented per request, letting a test prove that no draw request was sent.
            /// </summary>
            public int Draws;
            public DrawGachaResponseInfo Answer;

            [MatchURL("/api/gacha/draw_gacha")]
            public DrawGachaResponseInfo Draw()
            {
                Draws++;
                // Returns Answer as set by the test, or null if it was never set.
                return Answer;
            }
        }

        /// <summary>
        /// Builds a gem-priced gacha with the given cost per draw and draw limit; the tests use -1
        /// for a gacha with no limit.
        /// </summary>
        private static GachaModel Gacha(long id, int cost, int limitCount, long eventId = 1)
        {
            var data = new GachaData { id = id, treasureType = GemType, cost = cost, limitCount = limitCount, total = 10 };
            return new GachaModel(1, eventId, data);
        }

        private static UserStatusInfo Status(int gem)
        {
            return new UserStatusInfo(new UserTreasureInfo(null, 0, gem, gem, 0, new List<OwnedItemInfo>()), new List<BoostInfo>());
        }

        /// <summary>
        /// Replaces both caches outright, so statuses left out leave those gachas with no recorded
        /// draws.
        /// </summary>
        private static void SetGems(int gem, params GachaStatusInfo[] statuses)
        {
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(Status(gem)));
            GachaStatusesCache.Instance.Set(new GachaStatusesResponseInfo(new List<GachaStatusInfo>(statuses)));
        }

        [Fact]
        public void TheDrawCountIsBoundByGemsAndByTheDrawsLeft()
        {
            // The summon confirm window and draw buttons ask GachaModel how often it can be drawn.
            SetGems(250, new GachaStatusInfo(21, 4));

            // With 250 gems and cost 100, gems allow 2. Gacha 21 has limit 5 with status count 4,
            // so only 1 is left. Gacha 22 has no limit, so 2. Gacha 23 has no status entry, so
            // min(2, 5) gives 2.
            Assert.Equal(1, Gacha(21, 100, 5).GetBuyableCount());
            Assert.Equal(2, Gacha(22, 100, -1).GetBuyableCount());
            Assert.Equal(2, Gacha(23, 100, 5).GetBuyableCount());
        }

        [Fact]
        public void ADrawSpendsTheGemsAndGivesTheCardThoughTheTilesWereNeverLoaded()
        {
            // The summoning state draws through GachaManager.DrawGachaEnumerator; the summon screen loads
            // no owned tiles before it.
            SetGems(300, new GachaStatusInfo(21, 1));
            CardMaster.SetPlayer();
            // Clears the cache's private info field by reflection so the draw runs as if owned
            // tiles were never loaded.
            typeof(BaseCache<OwnedTilesCache, OwnedTilesResponseInfo>).GetField("info", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(OwnedTilesCache.Instance, null);
            var card = new RewardTreasureInfo(new TreasureInfo((int)TreasureEnum.Card, 0, 1, null, null, null), false, null,
                new OwnedCardInfo(501, CardMaster.Hero, 0, 1, false, 1));
            // The draw answers with the card, a status count of 2 for gacha 21 and 200 gems, which
            // the assertions expect to be written back into the caches.
            using var offline = TestServer.Start(1).Mount(new Server
            {
                Answer = new DrawGachaResponseInfo(new GachaTreasureInfo(new List<RewardTreasureInfo> { card }),
                    new List<GachaStatusInfo> { new GachaStatusInfo(21, 2) }, Status(200)),
            });
            Result<DrawGachaResponseInfo> result = null;

            // The result arrives only through the callback, so it stays null unless the enumerator
            // reaches it.
            EngineScenes.Run(NetworkMaster.Instance.GachaManager.DrawGachaEnumerator(21, r => result = r));

            Assert.True(result.Success);
            Assert.Equal(200, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            Assert.Equal(CardMaster.Hero, CardMaster.OwnedCard(501).cardId);
            // Gems now allow 200/100 = 2 draws, and limit 3 minus status count 2 allows 1, so 1 is
            // expected.
            Assert.Equal(1, Gacha(21, 100, 3).GetBuyableCount());
        }

        [Fact]
        public void TheEntranceListsTheGachaOfTheEventsFetchedAsItOpens()
        {
            // Family 5 of category 2 is a gacha of event 1. The events cache has run out, so the
            // summon screen fetches the events again as it opens.
            CardMaster.SetMaster<GachaFamilyStorage, GachaFamilyData>(new GachaFamilyData { id = 5, gachaCategoryId = 2 });
            CardMaster.SetMaster<GachaStorage, GachaData>(new GachaData { id = 21, gachaFamilyId = 5, treasureType = GemType, cost = 100, limitCount = -1, total = 10 });
            CardMaster.SetMaster<GachaCategoryStorage, GachaCategoryData>(new GachaCategoryData { id = 2 });
            SetGems(300);
            var now = DateTime.Now;
            // Marking the cache dirty is what makes the entrance fetch events on opening rather
            // than reading the stale cache.
            AllEventsCache.Instance.IsDirty = true;
            using var server = TestServer.Start(1, session: true);
            server.Answers["/api/multi/wrapped_sequential"] = new WrappedSequentialResponseInfo(new List<ResponseInfoBase>
            {
                new AllEventsResponseInfo(new AllEventInfo(new List<EventInfo> { new EventInfo(1, now.AddDays(-1), now.AddDays(7), 0) },
                    new List<BannerInfo>(), new List<EffectInfo>(), new List<BattleEventInfo>(), new List<LimitedQuestInfo>(),
                    new List<LimitedGachaInfo> { new LimitedGachaInfo(1, 1, 5) })),
            });
            var screen = new GameObject("summon");
            // The object is moved into the opened Home scene before its components are added.
            SceneManager.MoveGameObjectToScene(screen, EngineScenes.Open(ScenePath.Home));
            screen.AddComponent<ThumbnailCardAssets>();
            var root = screen.AddComponent<SummonEntranceRoot>();
            // The private entranceModel field is read by reflection; the wait ends only once
            // events are synced and the model has been built.
            var model = typeof(SummonEntranceRoot).GetField("entranceModel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            try
            {
                EngineScenes.RunUntil(() => !AllEventsCache.Instance.IsNeedSync() && model.GetValue(root) != null);

                var categories = ((GachaEntranceModel)model.GetValue(root)).categoryList;
                Assert.Equal(new long[] { 2 }, categories.ConvertAll(category => category.gachaCategoryId));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(screen);
            }
        }

        [Fact]
        public void EachDrawGoesBackFromTheSummonEffectWhoseAssetFailedToLoad()
        {
            // The summon screen keeps the effect scene loaded as a twin and swaps to it on each
            // draw. The effect's asset bundle cannot be loaded, so the effect goes back at once.
            EngineScenes.LoadSingletons();
            var transition = SceneTransitionManager.Instance;
            // Initializes the transition manager only when no scene is current, so a manager left
            // running by an earlier test is reused.
            if (transition.CurrentScene == null)
            {
                EngineScenes.Open(ScenePath.Title);
                transition.Init(ScenePath.Title);
            }
            // Remembered so each swap can be judged finished when the current scene returns to it.
            var first = transition.CurrentScene;
            transition.TwinPrepareSecondScene(ScenePath.SummonEffect);
            EngineScenes.RunUntil(() => ScenePath.SummonEffect.GetScene().isLoaded);
            var effect = new GameObject("SummonEffectStarter");
            SceneManager.MoveGameObjectToScene(effect, ScenePath.SummonEffect.GetScene());
            effect.AddComponent<SceneRestarterByActive>();
            effect.AddComponent<SummonEffectStarter>();
            var summonResult = new SummonResult(1, 21, new DrawGachaResponseInfo(new GachaTreasureInfo(new List<RewardTreasureInfo>()),
                new List<GachaStatusInfo>(), Status(200)), new List<long>());
            try
            {
                transition.TwinSwapScene(null, summonResult);
                EngineScenes.RunUntil(() => transition.CurrentScene == first);

                // A second swap checks that the effect goes back again after having already gone
                // back once.
                transition.TwinSwapScene(null, summonResult);
                EngineScenes.RunUntil(() => transition.CurrentScene == first);
            }
            finally
            {
                // Leaves twin mode and runs the loading close to completion so later tests start
                // from a single scene.
                transition.ExitTwinMode();
                EngineScenes.Run(transition.CompleteAndCloseLoadingCR());
            }
        }

        [Fact]
        public void AGachaOfAnEndedEventIsRefusedBeforeAnyRequest()
        {
            var server = new Server();
            using var offline = TestServer.Start(1).Mount(server);
            SetGems(300);
            var now = DateTime.Now;
            // Event 1 ended a minute ago while event 2 runs for another week.
            AllEventsCache.Instance.Set(new AllEventsResponseInfo(new AllEventInfo(
                new List<EventInfo> { new EventInfo(1, now.AddDays(-7), now.AddMinutes(-1), 0), new EventInfo(2, now.AddDays(-7), now.AddDays(7), 0) },
                new List<BannerInfo>(), new List<EffectInfo>(), new List<BattleEventInfo>(), new List<LimitedQuestInfo>(), new List<LimitedGachaInfo>())));
            var screen = new GameObject("summon");
            SceneManager.MoveGameObjectToScene(screen, EngineScenes.Open(ScenePath.Home));
            var root = screen.AddComponent<SummonEntranceRoot>();
            try
            {
                // Serves as the control: a gacha of the running event 2 is available, so a refusal
                // below can only come from event 1 having ended.
                Assert.True(Gacha(21, 100, 5, eventId: 2).IsAvailable(now));

                SummonEntranceChildRoot.SetGachaModel(Gacha(21, 100, 5, eventId: 1));
                root.ChangeState(SummonEntranceState.Summoning);

                // The entrance refused the ended gacha without contacting the server, so the draw
                // route was never reached.
                Assert.Equal(0, server.Draws);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(screen);
            }
        }
    }
}
