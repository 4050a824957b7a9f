/*
 * Follows one card through evolution and then limit break. EvolutionUIVariables picks the action
 * for the selected card, and UserCardManager's enumerators send the request and apply the server's
 * answer to OwnedCardsCache. After each step the chosen action is read again, so the test tracks
 * how the action follows the card's current card id and rarity limit.
 */
using Belretec.Card.UI.Evolution;
using Belretec.Common.Cache;
using Belretec.Common.UI;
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
    public class EvolutionTests
    {
        public EvolutionTests()
        {
            SetPlayer();
        }

        [Fact]
        public void ACardEvolvesThenBreaksItsLimitUntilNothingIsLeft()
        {
            // The evolution screen picks evolution or limit break for the chosen card, and
            // UserCardManager applies either answer to the cache.
            var variables = new GameObject("evolution").AddComponent<EvolutionUIVariables>();
            variables.Init();
            // Selecting a card makes EvolutionType follow it, so this reads the action for any
            // owned card.
            System.Func<long, EvolutionActionType> typeOf = ownedCardId =>
            {
                variables.SelectedOwnedCardId.SetValue(ownedCardId);
                return variables.EvolutionType.Value;
            };
            // Card 1 has an evolution row leading to card 2, so evolution comes first.
            Assert.Equal(EvolutionActionType.Evolution, typeOf(Owned));

            var evolved = new OwnedCardInfo(Owned, HeroRare, 0, 1, false, 1);
            var broken = new OwnedCardInfo(Owned, HeroRare, 0, 1, false, 3);
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/evolution"] = "{\"newOwnedCardInfo\":" + Json(evolved) + "}";
                server.Answers["/api/user_card/limit_break"] = "{\"newOwnedCardInfo\":" + Json(broken) + "}";
                Result<EvolutionResponseInfo> evolution = null;
                CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.UserCardManager.EvolutionEnumerator(Owned, r => evolution = r));
                // The callback sets the result once the coroutine has the answer, and the cache
                // then shows card 2.
                EngineScenes.RunUntil(() => evolution != null);
                Assert.Equal(HeroRare, OwnedCard(Owned).cardId);
                // Card 2 has no evolution, but a rarity above its own is there to break into.
                Assert.Equal(EvolutionActionType.LimitBreak, typeOf(Owned));

                Result<LimitBreakResponseInfo> limitBreak = null;
                CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.UserCardManager.LimitBreakEnumerator(Owned, r => limitBreak = r));
                EngineScenes.RunUntil(() => limitBreak != null);
            }
            Assert.Equal(3, OwnedCard(Owned).limitLevelRarityId);
            // The limit now stands at rarity 3, the highest rank the master holds, so no action is
            // left.
            Assert.Equal(EvolutionActionType.Unavailable, typeOf(Owned));
        }
    }
}
