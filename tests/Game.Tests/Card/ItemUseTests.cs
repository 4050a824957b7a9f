using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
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
        }

        [Fact]
        public void AnExperienceItemUsedOnACardUpdatesTheCardAndTheItemsLeft()
        {
            // J21: ItemManager.UseForCardEnumerator applies the answer this way.
            OwnedItemsCache.Instance.Set(new OwnedItemsResponseInfo(new List<OwnedItemInfo>
            {
                new OwnedItemInfo((int)ItemType.AddExp1, 5), new OwnedItemInfo((int)ItemType.GoldBoost1, 1),
            }));

            new UseForCardResponseInfo(3, new OwnedCardInfo(Owned, Hero, 1200, 1, false, 1)).UpdateCahces((int)ItemType.AddExp1);

            Assert.Equal(1200, OwnedCard(Owned).exp);
            Assert.Equal(3, OwnedItemsCache.Instance.SafeGetById((int)ItemType.AddExp1).Get().quantity);
            Assert.Equal(1, OwnedItemsCache.Instance.SafeGetById((int)ItemType.GoldBoost1).Get().quantity);
        }
    }
}
