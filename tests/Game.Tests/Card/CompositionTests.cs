/*
 * Checks the card composition rules against the master from CardMaster: first OwnedCardInfo's
 * pairwise checks, then the composition select manager choosing materials for card 101, and
 * finally the composite answer applied to OwnedCardsCache. The Engine collection keeps these tests
 * from running alongside the others that share the engine singletons and caches. xUnit builds the
 * class afresh for each test, so each test starts from SetPlayer's cards.
 */
using System.Collections.Generic;
using System.Reflection;
using Belretec.Card.UI.Composition;
using Belretec.Card.UI.Selection;
using Belretec.Common.Cache;
using Belretec.Network;
using Belretec.Network.API.Models;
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
            // The composition screen pairs solvent and bench cards by these rules.
            Assert.True(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedLocked)));
            // 101 and 104 share hero 10, but 104 is card version 2, so the pair fails even though
            // the hero matches.
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedOtherVersion)));
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedOther)));
            // Only the first card's type decides the weapon rule.
            Assert.True(OwnedCardInfo.CanComposit(OwnedCard(OwnedFeed), OwnedCard(Owned)));
            // Reversed, 101 is not a feed card, so the weapon rule does not apply, and heroes 10
            // and 30 differ.
            Assert.False(OwnedCardInfo.CanComposit(OwnedCard(Owned), OwnedCard(OwnedFeed)));

            Assert.True(OwnedCardInfo.IsSameHeroId(Owned, OwnedOtherVersion));
            Assert.False(OwnedCardInfo.IsSameHeroId(Owned, OwnedOther));
            Assert.True(OwnedCardInfo.IsFeed(Owned, OwnedFeed));
            Assert.False(OwnedCardInfo.IsFeed(OwnedFeed, Owned));
        }

        [Fact]
        public void TheMaterialsAreChosenByTheRulesAndTheCompositionUsesThemUp()
        {
            // With a card chosen, the select manager offers only fitting materials and picks
            // them itself; the composite answer then replaces the card (as CompositionRoot applies
            // it) and the materials leave the cache.
            var root = HomeRoot<CompositionRoot>();
            var manager = root.selectionManager = root.gameObject.AddComponent<CompositionSelectManager>();
            var bench = root.gameObject.AddComponent<SelectionCollector>();
            var solvent = root.gameObject.AddComponent<SelectionCollector>();
            // bench and solvent are private fields that the scene wires. Here they are set by
            // reflection, with room for three materials and one composed card.
            typeof(SelectManager).GetField("bench", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, bench);
            typeof(CompositionSelectManager).GetField("solvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, solvent);
            bench.Count = 3;
            solvent.Count = 1;

            manager.ChangeStateSolvent(Owned);
            root.ChangeState(CompositionRootState.Editing);
            // Against solvent 101, other version 104 and feed 103 are offered, while locked 106,
            // rare 109 (card 2) and other hero 102 are not.
            Assert.True(manager.CanAddPaletteToBench(OwnedOtherVersion));
            Assert.True(manager.CanAddPaletteToBench(OwnedFeed));
            Assert.False(manager.CanAddPaletteToBench(OwnedLocked));
            Assert.False(manager.CanAddPaletteToBench(OwnedRare));
            Assert.False(manager.CanAddPaletteToBench(OwnedOther));
            // The automatic choice takes cards of the same hero only.
            manager.SelectBenchesAutomatically();
            var consumes = manager.GetDefinedBenchCardIdList();
            // Of the two offered, only 104 shares hero 10, so feed 103 is left out even though
            // three places are free.
            Assert.Equal(new List<long> { OwnedOtherVersion }, consumes);

            var answer = "{\"newOwnedCardInfo\":" + Json(new OwnedCardInfo(Owned, Hero, 500, 3, false, 1)) + "}";
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/composite"] = answer;
                var composite = NetworkMaster.Instance.UserCardManager.Composite(Owned, consumes);
                EngineScenes.RunUntil(() => composite.Done);
                // The cache is updated by hand, as CompositionRoot would do it; the answer gives
                // 101 exp 500.
                OwnedCardsCache.Instance.Composite(composite.Result, consumes);
                Assert.Contains(OwnedOtherVersion.ToString(), server.Body("/api/user_card/composite"));
            }
            Assert.True(OwnedCardsCache.Instance.SafeGetById(OwnedOtherVersion).IsEmpty);
            Assert.Equal(500, OwnedCard(Owned).exp);
        }
    }
}
