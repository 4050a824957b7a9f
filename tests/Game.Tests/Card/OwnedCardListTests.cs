using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.UI.SortAndFilter;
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
        public void LockingAndUnlockingShowsInTheLockFilter()
        {
            // J16: OwnedCardListRoot and CardDetailRoot send UserCardManager.Lock, which changes
            // the locks in the cache; the lock filter then picks the locked cards.
            var updated = new List<long>();
            OwnedCardsCache.UpdateOwnedCardInfoHandler handler = id => updated.Add(id);
            OwnedCardsCache.Instance.UpdatedHandler += handler;
            try
            {
                OwnedCardsCache.Instance.ChangeLocks(new List<long> { Owned, OwnedRare }, new List<long> { OwnedLocked, OwnedRare, 999 });
            }
            finally
            {
                OwnedCardsCache.Instance.UpdatedHandler -= handler;
            }

            var filter = new OwnedCardInfoFilterLock();
            var locked = OwnedCardsCache.Instance.SafeGetAll().Get().Where(filter.ApplyFilter).Select(c => c.id).OrderBy(id => id);
            // A card in both lists ends up locked; an unknown card is skipped.
            Assert.Equal(new[] { Owned, OwnedRare }, locked);
            Assert.Equal(new List<long> { OwnedLocked, OwnedRare, Owned, OwnedRare }, updated);
        }
    }
}
