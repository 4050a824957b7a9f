/*
 * Checks how the home entrance chooses which owned card to show: a favourite card when the player
 * has one, otherwise a draw over the owned cards weighted by their rarity points, and nothing when
 * no cards are owned.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class HomeEntranceTests
    {
        [Fact]
        public void TheFeaturedCardIsAFavouriteElseAnOwnedCardDrawnByItsRarityPoints()
        {
            // The card the home entrance shows (HomeEntranceStarter.SetOwnedCardId).
            CardMaster.SetPlayer();
            Assert.Equal(CardMaster.InFavourite, HomeEntranceCardUtility.GetDisplayingOwnedCardId().Get());

            // Emptying the flaunted cards removes the favourite, so the weighted draw over owned
            // cards is used instead.
            FlauntCardsCache.Instance.Set(new FlauntOwnedCardResponseInfo(new List<DeckCardInfo>()));
            OwnedCardsCache.Instance.Set(new OwnedCardsResponseInfo(new List<OwnedCardInfo>
            {
                new OwnedCardInfo(201, CardMaster.Hero, 0, 0, false, 1),
                new OwnedCardInfo(202, CardMaster.Hero, 0, 1, false, 1),
                new OwnedCardInfo(203, CardMaster.Hero, 0, 3, false, 1),
            }));
            var drawn = Enumerable.Range(0, 400).Select(_ => HomeEntranceCardUtility.GetDisplayingOwnedCardId().Get()).ToList();

            // Points 0, 1 and 3: never, a quarter and three quarters of the draws.
            Assert.DoesNotContain(201L, drawn);
            // Three quarters of 400 is 300; the range 240 to 360 leaves room for chance.
            Assert.InRange(drawn.Count(id => id == 203), 240, 360);
            Assert.Equal(400, drawn.Count(id => id == 202 || id == 203));

            OwnedCardsCache.Instance.Set(new OwnedCardsResponseInfo(new List<OwnedCardInfo>()));
            Assert.True(HomeEntranceCardUtility.GetDisplayingOwnedCardId().IsEmpty);
        }
    }
}
