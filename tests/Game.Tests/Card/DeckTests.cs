/*
 * Checks the deck screens against the card master and the cards, decks and favourite deck that
 * CardMaster.SetPlayer puts in the caches. Saves go to a TestServer that answers by API path, and
 * EngineScenes.RunUntil runs engine frames until a callback or a Done flag shows the answer was
 * handled. Screen roots come from HomeRoot with Start held back, so the parts a prefab would give
 * are added here or set into private fields by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using Belretec.Card.UI.DeckDetail;
using Belretec.Card.UI.DeckEditor;
using Belretec.Card.UI.Parts.Parameter;
using Belretec.Card.UI.Selection;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.User;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, and these share static
    /// caches, the master file and open scenes.
    /// </summary>
    [Collection("Engine")]
    public class DeckTests
    {
        public DeckTests()
        {
            // xUnit makes a new instance for each test, so each one starts with the caches reset,
            // whatever an earlier save put in them.
            SetPlayer();
        }

        [Fact]
        public void AnEditedDeckIsSavedAndTheCacheHoldsIt()
        {
            // The deck editor puts a card into a slot, then DeckEditorRoot.SaveDeck sends
            // set/deck_params and the deck cache takes the saved cards.
            var root = HomeRoot<DeckEditorNormalRoot>();
            // With Start held back, the root gets its selection manager here, along with a bench
            // of five slots.
            var manager = root.selectionManager = root.gameObject.AddComponent<DeckEditorSelectManager>();
            var bench = root.gameObject.AddComponent<SelectionCollector>();
            bench.Count = 5;
            manager.SetBench(bench);
            manager.SetDeck(1);

            manager.SelectBenchItem(0);
            // InDeck is already in deck 1, so the palette refuses it; picking a slot alone is no
            // change.
            Assert.False(manager.CanSelectPalette(InDeck));
            Assert.False(manager.IsDeckChanged());
            manager.SelectPaletteItem(Owned);
            Assert.True(manager.IsDeckChanged());

            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/set/deck_params"] = "{}";
                var saved = false;
                // saved is set only by the callback, and RunUntil runs frames until it is.
                root.SaveDeck(1, bench.GetSelectionList(), result => saved = result.Success);
                EngineScenes.RunUntil(() => saved);
                Assert.Contains("\"ownedCardId\":" + Owned, server.Body("/api/user_card/set/deck_params"));
            }
            // The cache now has Owned and not InDeck, and the editor takes the saved deck as
            // unchanged.
            Assert.True(DecksCache.Instance.IsOwnedCardIncluding(Owned));
            Assert.False(DecksCache.Instance.IsOwnedCardIncluding(InDeck));
            Assert.False(manager.IsDeckChanged());
        }

        [Fact]
        public void TheDeckCostIsTheSumOfItsCardsCosts()
        {
            // Owned is card 1 (cost 10) and OwnedOther card 3 (cost 30).
            var deck = new DeckInfo(1, "deck", 0, new List<DeckCardInfo>
            {
                new DeckCardInfo { ownedCardId = Owned }, new DeckCardInfo { ownedCardId = OwnedOther },
            });
            // Card 1 costs 10 and card 3 costs 30: 10 + 30 = 40.
            Assert.Equal(40, deck.totalCost);

            // The deck detail writes the same total; an empty slot adds nothing.
            var builder = new GameObject("deck cost").AddComponent<DeckCostBuilder>();
            var costText = builder.gameObject.AddComponent<Text>();
            typeof(DeckCostBuilder).GetField("costText", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(builder, costText);
            // UndefinedId marks an empty slot and adds 0, so the text reads 10 + 30 + 0 = 40.
            builder.Build(new List<long> { Owned, OwnedOther, OwnedCardInfo.UndefinedId });
            Assert.Equal("40", costText.text);
        }

        [Fact]
        public void AnEmptyDeckDetailSlotShowsNoCard()
        {
            // DeckCardsBenchItemBuilder hands an empty slot's null id to its detail builder; the
            // card picture, name and parameter parts are the prefab's.
            var builder = new GameObject("deck card").AddComponent<DeckDetailCardBuilder>();
            var nameText = builder.gameObject.AddComponent<Text>();
            var parameterUI = new GameObject("parameters").AddComponent<CardParameterUI>();
            var fields = BindingFlags.NonPublic | BindingFlags.Instance;
            // Each part the prefab would wire is made here and put into its private field.
            typeof(CardParameterUI).GetField("builder", fields).SetValue(parameterUI, parameterUI.gameObject.AddComponent<CardParameterUIBuilder>());
            typeof(DeckDetailCardBuilder).GetField("cardBuilder", fields).SetValue(builder, new GameObject("card").AddComponent<WholeCardBuilder>());
            typeof(DeckDetailCardBuilder).GetField("mainNameText", fields).SetValue(builder, nameText);
            typeof(DeckDetailCardBuilder).GetField("parameterUI", fields).SetValue(builder, parameterUI);

            // A null id is an empty slot; the name becomes full-width question marks.
            builder.SetOwnedCardId(null);
            Assert.Equal("？？？", nameText.text);
        }

        [Fact]
        public void ADeckNameWithATagOrTooShortIsRefused()
        {
            // A tag is refused with a non-empty message, one letter is refused as too short, and a
            // plain name with a space and a digit passes.
            Assert.False(UserUtility.ValidateDeckName("<b>deck</b>", out var tagError));
            Assert.NotEmpty(tagError);
            Assert.False(UserUtility.ValidateDeckName("a", out _));
            Assert.True(UserUtility.ValidateDeckName("deck 2", out _));
        }

        [Fact]
        public void TheFavouriteDeckIsReplacedAsAWhole()
        {
            // The favourite deck editor saves through UserCardManager.SetFlauntParams.
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/set/flaunt_deck"] = "{}";
                // The list is the whole favourite deck, OwnedRare then -1; Done tells RunUntil the
                // answer was handled.
                var saved = NetworkMaster.Instance.UserCardManager.SetFlauntParams(new List<long> { OwnedRare, -1 });
                EngineScenes.RunUntil(() => saved.Done);
            }

            // InFavourite, which is not in the list sent, is gone from the cache.
            Assert.True(FlauntCardsCache.Instance.IsOwnedCardIncluding(OwnedRare));
            Assert.False(FlauntCardsCache.Instance.IsOwnedCardIncluding(InFavourite));
        }
    }
}
