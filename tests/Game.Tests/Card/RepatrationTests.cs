/*
 * Checks the selling screen's rules: which owned cards RepatrationSelectManager lets onto a
 * two-card bench, the sale sent through UserCardManager and applied to the caches, and the sort
 * order of the sell list. The constructor runs before each test, so each test starts with
 * SetPlayer's cards and an empty bench. The bench is a private field of SelectManager, set here by
 * reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belretec.Card.UI.Repatration;
using Belretec.Card.UI.Selection;
using Belretec.Common.Cache;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class RepatrationTests
    {
        readonly RepatrationSelectManager manager;

        public RepatrationTests()
        {
            SetPlayer();
            // The bench is wired in the scene; here it is a collector of two cards.
            var gameObject = new GameObject("repatration");
            var bench = gameObject.AddComponent<SelectionCollector>();
            manager = gameObject.AddComponent<RepatrationSelectManager>();
            typeof(SelectManager).GetField("bench", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, bench);
            manager.BenchCount = 2;
        }

        [Fact]
        public void CardsInADeckOrLockedCannotBeSoldAndTheSoldOnesLeave()
        {
            // RepatrationUIRoot offers only cards outside every deck and unlocked.
            Assert.True(manager.CanSelectPalette(Owned));
            // 107 sits in deck 1 and 108 is the favourite, so neither may be sold; 999 is not an
            // owned card.
            Assert.False(manager.CanSelectPalette(InDeck));
            Assert.False(manager.CanSelectPalette(InFavourite));
            Assert.False(manager.CanSelectPalette(OwnedLocked));
            Assert.False(manager.CanSelectPalette(999));

            Assert.Equal(SelectResult.Selected, manager.SelectPaletteItem(Owned));
            Assert.Equal(SelectResult.Selected, manager.SelectPaletteItem(OwnedRare));
            // Both places are taken, so 102 cannot join until one is freed.
            Assert.Equal(SelectResult.CannotSelect, manager.SelectPaletteItem(OwnedOther));
            Assert.False(manager.CanSelectPalette(OwnedOther));
            // Selecting a chosen card again takes it off the bench, freeing a place for 102.
            Assert.Equal(SelectResult.Unselected, manager.SelectPaletteItem(Owned));
            Assert.Equal(SelectResult.Selected, manager.SelectPaletteItem(OwnedOther));

            // RepatrationUIRoot sells the bench through UserCardManager.SellEnumerator; the answer
            // sets the gold and the sold cards leave the cache.
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(
                new UserTreasureInfo(null, 100, 0, 0, 0, new List<OwnedItemInfo>()), new List<BoostInfo>())));
            var answer = "{\"userStatus\":{\"userTreasureInfo\":{\"gold\":700,\"gem\":0,\"freeGem\":0,\"paidGem\":0,\"items\":[]},\"boosts\":[]}}";
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/sell"] = answer;
                Result<SellResponseInfo> sale = null;
                // The bench now holds 109 and 102, and their ids go into the sell request.
                CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.UserCardManager.SellEnumerator(manager.GetDefinedBenchCardIdList(), r => sale = r));
                EngineScenes.RunUntil(() => sale != null);
                Assert.Contains(OwnedOther.ToString(), server.Body("/api/user_card/sell"));
            }
            // The answer's user status replaces the cached one, lifting gold from 100 to 700.
            Assert.Equal(700, UserStatusCache.Instance.SafeGet().Get().userStatusInfo.userTreasureInfo.gold);
            Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedRare).IsEmpty);
            Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedOther).IsEmpty);
            // Card 101 was unselected before the sale, so it stays.
            Assert.True(OwnedCardsCache.Instance.SafeGetById(Owned).IsDefined);
        }

        [Fact]
        public void TheSellListStartsWithTheLowestRarityAndEndsWithUnknownOnes()
        {
            // The saved keys for this screen are emptied, so the order below is what the sort keys
            // give with none saved.
            SortKeyStorage.Instance.SaveSortKeySettings((int)UIUsingSortAndFilter.Repatration, new List<SortKeyData>());
            var sortKeys = new OwnedCardInfoSortKeys(UIUsingSortAndFilter.Repatration);
            var unknown = new OwnedCardInfo(200, 999, 0, 0, false, 1);

            var sorted = new[] { unknown, OwnedCard(OwnedRare), OwnedCard(Owned) }.OrderBy(c => c, sortKeys).Select(c => c.id);

            // Card 101 (rarity 1) comes before 109 (rarity 2). Card 200, whose card 999 is not in
            // the master, goes last even though it was listed first.
            Assert.Equal(new[] { Owned, OwnedRare, 200 }, sorted);
        }
    }
}
