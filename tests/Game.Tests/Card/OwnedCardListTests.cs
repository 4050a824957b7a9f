/*
 * Checks lock toggling from the owned card list: OwnedCardListRoot sends the lock, OwnedCardsCache
 * follows the answer, and the lock filter reads the result.
 */
using System.Linq;
using Belretec.Card.UI.OwnedCardList;
using Belretec.Common.Cache;
using Belretec.Common.UI.SortAndFilter;
using UnityEngine;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class OwnedCardListTests
    {
        public OwnedCardListTests()
        {
            SetPlayer();
        }

        [Fact]
        public void ATappedLockIsSentAndTheCacheFollowsTheAnswer()
        {
            // OwnedCardListRoot.ChangeLock sends UserCardManager.Lock; the answer changes the
            // locks in the cache, and the lock filter then picks the locked cards.
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/lock"] = "{}";
                var root = new GameObject("owned cards").AddComponent<OwnedCardListRoot>();
                // Disabled to hold Start back; the locking lists are built by hand instead.
                root.enabled = false;
                root.InitLockingLists();

                // ChangeLock returns the state asked for: true to lock unlocked card 101, false to
                // unlock card 106.
                Assert.True(root.ChangeLock(Owned));
                EngineScenes.RunUntil(() => OwnedCard(Owned).locked);
                Assert.Contains(Owned.ToString(), server.Body("/api/user_card/lock"));
                Assert.False(root.ChangeLock(OwnedLocked));
                EngineScenes.RunUntil(() => !OwnedCard(OwnedLocked).locked);
            }

            var filter = new OwnedCardInfoFilterLock();
            var locked = OwnedCardsCache.Instance.SafeGetAll().Get().Where(filter.ApplyFilter).Select(c => c.id);
            // 106 was unlocked above, so 101 is the only locked card left.
            Assert.Equal(new[] { Owned }, locked);
        }
    }
}
