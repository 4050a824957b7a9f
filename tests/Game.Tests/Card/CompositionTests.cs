using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class CompositionTests
    {
        public CompositionTests()
        {
            SetPlayer();
        }

        [Fact]
        public void ACardComposesWithItsOwnLineAndAFeedCardWithItsWeapon()
        {
            // J14: the composition screen pairs solvent and bench cards by these rules.
            Assert.True(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedLocked)));
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedOtherVersion)));
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedOther)));
            // Only the first card's type decides the weapon rule.
            Assert.True(OwnedCardInfo.CanComposit(OwnedCard(OwnedFeed), OwnedCard(Owned)));
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedFeed)));

            Assert.True(OwnedCardInfo.IsSameHeroId(Owned, OwnedOtherVersion));
            Assert.False(OwnedCardInfo.IsSameHeroId(Owned, OwnedOther));
            Assert.True(OwnedCardInfo.IsFeed(Owned, OwnedFeed));
            Assert.False(OwnedCardInfo.IsFeed(OwnedFeed, Owned));
        }

        [Fact]
        public void ACardMissingFromTheCacheOrMasterNeverMatches()
        {
            // The owned cards cache keeps captain cards only.
            Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedNoCaptain).IsEmpty);
            Assert.False(OwnedCardInfo.IsSameHeroId(Owned, 999));
            Assert.False(OwnedCardInfo.IsFeed(Owned, 999));
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), new OwnedCardInfo(999, 999, 0, 0, false, 1)));
        }

        [Fact]
        public void AfterACompositionTheFedCardsAreGoneAndTheResultIsStored()
        {
            var updated = new List<long>();
            OwnedCardsCache.UpdateOwnedCardInfoHandler handler = id => updated.Add(id);
            OwnedCardsCache.Instance.UpdatedHandler += handler;
            try
            {
                var result = new OwnedCardInfo(Owned, Hero, 500, 3, false, 1);
                OwnedCardsCache.Instance.Composite(new CompositeResponseInfo(result), new List<long> { OwnedLocked, OwnedFeed });

                Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedLocked).IsEmpty);
                Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedFeed).IsEmpty);
                Assert.Equal(500, OwnedCard(Owned).exp);
                Assert.Equal(new List<long> { Owned }, updated);
            }
            finally
            {
                OwnedCardsCache.Instance.UpdatedHandler -= handler;
            }
        }
    }
}
