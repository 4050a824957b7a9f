using System.Collections.Generic;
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
            // J16: OwnedCardListRoot.ChangeLock sends UserCardManager.Lock; the answer changes the
            // locks in the cache, and the lock filter then picks the locked cards.
            using (var server = Serve(new Dictionary<string, string> { ["/api/user_card/lock"] = "{}" }))
            {
                var root = new GameObject("owned cards").AddComponent<OwnedCardListRoot>();
                root.enabled = false;
                root.InitLockingLists();

                Assert.True(root.ChangeLock(Owned));
                Wait(() => OwnedCard(Owned).locked);
                Assert.Contains("101", server.Sent["/api/user_card/lock"]);
                Assert.False(root.ChangeLock(OwnedLocked));
                Wait(() => !OwnedCard(OwnedLocked).locked);
            }

            var filter = new OwnedCardInfoFilterLock();
            var locked = OwnedCardsCache.Instance.SafeGetAll().Get().Where(filter.ApplyFilter).Select(c => c.id);
            Assert.Equal(new[] { Owned }, locked);
        }
    }
}
