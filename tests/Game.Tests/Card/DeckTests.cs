using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class DeckTests
    {
        public DeckTests()
        {
            SetPlayer();
        }

        [Fact]
        public void ASavedDeckHoldsItsCardsInTheirSlots()
        {
            // J13: UserCardManager.SetDeckParams writes the saved deck back this way.
            DecksCache.Instance.SetOwnedCardIdList(new List<long> { Owned, -1, OwnedOther }, 2);

            Assert.True(DecksCache.Instance.IsOwnedCardIncluding(Owned));
            Assert.True(DecksCache.Instance.IsOwnedCardIncluding(OwnedOther));
            Assert.True(DecksCache.Instance.IsOwnedCardIncluding(InDeck));
            Assert.False(DecksCache.Instance.IsOwnedCardIncluding(OwnedFeed));
            var deck = DecksCache.Instance.SafeGetById(2).Get();
            Assert.Equal(new[] { 0, 2 }, deck.cards.Select(c => c.color));

            // Saving deck 1 again replaces its cards.
            DecksCache.Instance.SetOwnedCardIdList(new List<long> { OwnedFeed }, 1);
            Assert.False(DecksCache.Instance.IsOwnedCardIncluding(InDeck));
            Assert.True(DecksCache.Instance.IsOwnedCardIncluding(OwnedFeed));
        }

        [Fact]
        public void TheFavouriteDeckIsReplacedAsAWhole()
        {
            // J13: UserCardManager.SetFlauntParams.
            FlauntCardsCache.Instance.SetOwnedCardIdList(new List<long> { OwnedRare, -1 });

            Assert.True(FlauntCardsCache.Instance.IsOwnedCardIncluding(OwnedRare));
            Assert.False(FlauntCardsCache.Instance.IsOwnedCardIncluding(InFavourite));
        }
    }
}
