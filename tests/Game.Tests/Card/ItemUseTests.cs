/*
 * Checks ItemMaster.CallAPI with an experience item: the request it sends for a card, the cache
 * update from the answer, and that an unknown item type sends nothing. Each test starts from
 * SetPlayer's cards plus five AddExp1 items and one GoldBoost1.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Item;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class ItemUseTests
    {
        public ItemUseTests()
        {
            SetPlayer();
            OwnedItemsCache.Instance.Set(new OwnedItemsResponseInfo(new List<OwnedItemInfo>
            {
                new OwnedItemInfo((int)ItemType.AddExp1, 5), new OwnedItemInfo((int)ItemType.GoldBoost1, 1),
            }));
        }

        [Fact]
        public void AnExperienceItemUsedOnACardUpdatesTheCardAndTheItemsLeft()
        {
            // ItemMaster.CallAPI sends an experience item for the chosen card; the answer sets
            // the card and the items left.
            var answer = "{\"quantity\":3,\"ownedCard\":" + Json(new OwnedCardInfo(Owned, Hero, 1200, 1, false, 1)) + "}";
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/item/use/for/card"] = answer;
                var used = false;
                // Two of the five items go to card 101; the answer's quantity of 3 is what
                // remains.
                var target = new ItemTargetCard(OwnedCard(Owned)) { quantity = 2 };
                ItemMaster.CallAPI(new ItemData { itemType = (int)ItemType.AddExp1 }, target, new Scene(), () => used = true, null);
                EngineScenes.RunUntil(() => used);
                Assert.Contains(Owned.ToString(), server.Body("/api/item/use/for/card"));
            }
            Assert.Equal(1200, OwnedCard(Owned).exp);
            Assert.Equal(3, OwnedItemsCache.Instance.SafeGetById((int)ItemType.AddExp1).Get().quantity);
            // The gold boost keeps its 1, so only the used item's count changes.
            Assert.Equal(1, OwnedItemsCache.Instance.SafeGetById((int)ItemType.GoldBoost1).Get().quantity);
        }

        [Fact]
        public void AnUnknownItemKindSendsNothing()
        {
            using (var server = TestServer.Start(1, session: true))
            {
                var answered = false;
                ItemMaster.CallAPI(new ItemData { itemType = 9999 }, new ItemTargetCard(OwnedCard(Owned)), new Scene(), () => answered = true, () => answered = true);
                // One frame is run so that any request CallAPI had started would have been sent.
                UnityEngine.PlayerLoopRunner.RunFrame();
                Assert.Empty(server.Sent);
                // Type 9999 matches no item kind, so neither the success nor the failure callback
                // runs.
                Assert.False(answered);
            }
        }
    }
}
