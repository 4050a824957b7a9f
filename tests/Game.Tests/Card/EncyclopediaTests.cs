using System.Collections.Generic;
using System.Linq;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models.Responses;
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
        public void TheEncyclopediaListsReleasedCaptainsAndMarksThoseMet()
        {
            // J17: EncyclopediaRoot shows every enabled card and asks the cache which were met.
            EncyclopediaCache.Instance.Set(new EncyclopediaResponseInfo(new List<long> { Hero, Feed }));

            Assert.Equal(new[] { Hero, HeroRare, OtherHero, Feed, OtherVersion },
                CardStorage.Instance.GetAllEnabledIdList().OrderBy(id => id));
            Assert.True(EncyclopediaCache.Instance.Exists(Hero));
            Assert.False(EncyclopediaCache.Instance.Exists(HeroRare));
        }

        [Fact]
        public void AMetCardIsRegisteredOnlyOnce()
        {
            var draw = new EvolutionResponseInfo(OwnedCard(OwnedOther));
            EncyclopediaCache.Instance.Set(new EncyclopediaResponseInfo(new List<long> { Hero }));
            draw.UpdateCache();
            draw.UpdateCache();
            Assert.True(EncyclopediaCache.Instance.Exists(OtherHero));
            Assert.Equal(2, EncyclopediaCache.Instance.SafeGetAll().Get().Count);
        }
    }
}
