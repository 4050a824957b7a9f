/*
 * Checks the card encyclopedia cache against a test server: the count shown by
 * EncyclopediaScrollCounter, the new-card check of NewCardDetector, and a fetch the server does
 * not answer. The server answers by path. An evolution answer makes the cache register the evolved
 * card.
 */
using Belretec.Card.UI.Encyclopedia;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Card.CardMaster;

namespace Game.Tests.Card
{
    [Collection("Engine")]
    public class EncyclopediaTests
    {
        public EncyclopediaTests()
        {
            SetPlayer();
        }

        [Fact]
        public void ACardMetByEvolutionIsCountedAndToldApartAsNew()
        {
            // The counter fetches the encyclopedia and counts it against the enabled cards (the
            // released captains);
            // an evolution's answer registers the new card, which the detector's backup lacks.
            var evolved = "{\"newOwnedCardInfo\":" + Json(new OwnedCardInfo(Owned, HeroRare, 0, 1, false, 1)) + "}";
            using (var server = TestServer.Start(1, session: true))
            {
                server.Answers["/api/user_card/encyclopedia"] = "{\"cardIds\":[1,4]}";
                server.Answers["/api/user_card/evolution"] = evolved;
                EncyclopediaCache.Instance.IsDirty = true;
                var counter = new GameObject("counter");
                counter.AddComponent<EncyclopediaScrollCounter>().counter = counter.AddComponent<Text>();
                // Five cards are enabled: 1, 2, 3, 4 and 6, since 5 is no captain and 7 begins
                // thirty days ahead. The server lists 1 and 4, giving 2/5.
                EngineScenes.RunUntil(() => counter.GetComponent<Text>().text == "2/5");

                var detector = new NewCardDetector();
                // The backup is taken before the evolution, so it holds only cards 1 and 4.
                detector.BackupEnchyclopedia();
                Result<EvolutionResponseInfo> evolution = null;
                CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.UserCardManager.EvolutionEnumerator(Owned, r => evolution = r));
                EngineScenes.RunUntil(() => evolution != null);

                Assert.True(EncyclopediaCache.Instance.Exists(HeroRare));
                Assert.False(detector.ExistsInBackupedEncyclopedia(HeroRare));
                Assert.True(detector.ExistsInBackupedEncyclopedia(Hero));
                // A new counter reads the cache again; card 2 now joins 1 and 4, giving 3/5.
                counter = new GameObject("counter again");
                counter.AddComponent<EncyclopediaScrollCounter>().counter = counter.AddComponent<Text>();
                EngineScenes.RunUntil(() => counter.GetComponent<Text>().text == "3/5");
            }
        }

        [Fact]
        public void AFetchTheServerRefusesEndsTheWaitOnTheCache()
        {
            // EncyclopediaRoot waits on the cache's update before it lists the cards; the
            // server here has no answer for the encyclopedia.
            using (var server = TestServer.Start(1, session: true))
            {
                EncyclopediaCache.Instance.IsDirty = true;
                // With IsDirty set, UpdateCache asks the server, which has no answer for this
                // path; the test only ends if Run returns after that refused fetch.
                EngineScenes.Run(EncyclopediaCache.Instance.UpdateCache());

                Assert.Contains("/api/user_card/encyclopedia", server.Asked);
            }
        }
    }
}
