using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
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
        public void AnEvolvedCardReplacesTheOldOneAndEntersTheEncyclopedia()
        {
            // J15: UserCardManager.EvolutionEnumerator applies a successful response this way.
            EncyclopediaCache.Instance.Set(new EncyclopediaResponseInfo(new System.Collections.Generic.List<long> { Hero }));
            var hero = CardStorage.Instance.GetDataById(Hero).Get();
            var evolvedCardId = CardStorage.Instance.GetAnotherRarityCardId(hero, 2);
            Assert.Equal(HeroRare, evolvedCardId);

            new EvolutionResponseInfo(new OwnedCardInfo(Owned, evolvedCardId, 0, 1, false, 2)).UpdateCache();

            Assert.Equal(HeroRare, OwnedCard(Owned).cardId);
            Assert.True(EncyclopediaCache.Instance.Exists(HeroRare));
        }

        [Fact]
        public void ACardNotYetReleasedIsNoEvolutionTarget()
        {
            var hero = CardStorage.Instance.GetDataById(Hero).Get();

            Assert.Equal(-1, CardStorage.Instance.GetAnotherRarityCardId(hero, 3));
            Assert.Equal(HeroRare, CardStorage.Instance.GetMaxRarityCard(hero).Get().id);
        }
    }
}
