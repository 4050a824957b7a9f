/*
 * Checks which target selector ItemMaster.GetTargetSelector gives each item type; only the item
 * type is set, and a default Scene is passed.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Item;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Card
{
    public class ItemTargetTests
    {
        static ITargetSelector SelectorFor(int itemType)
        {
            return ItemMaster.GetTargetSelector(new Scene(), new ItemData { itemType = itemType });
        }

        [Fact]
        public void EachItemKindChoosesTheTargetItsUseNeeds()
        {
            // Boosts need no target, experience items need an owned card, rations a supply order.
            Assert.IsType<TargetSelectorNon>(SelectorFor((int)ItemType.ExpBoost1));
            // Boosts of experience and of rations alike take no target.
            Assert.IsType<TargetSelectorNon>(SelectorFor((int)ItemType.RationBoost4));
            // An experience item works on one owned card.
            Assert.IsType<TargetSelectorCard>(SelectorFor((int)ItemType.AddExp3));
            Assert.IsType<TargetSelectorRation>(SelectorFor((int)ItemType.Ration));
        }
    }
}
