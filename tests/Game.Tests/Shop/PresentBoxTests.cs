using System;
using System.Linq;
using Belretec.Network.API.Models;
using Belretec.PresentBox;
using Xunit;

namespace Game.Tests.Shop
{
    public class PresentBoxTests
    {
        private const int Card = 3, Tile = 4, Item = 5, Gem = 10, Gold = 11, Ration = 12;

        private static PresentBoxInfo Present(long id, int treasureType, bool opened)
        {
            return new PresentBoxInfo(id, "title", "body", treasureType, 1, opened,
                DateTime.MinValue, DateTime.MinValue, null, null, null, 0);
        }

        private static readonly PresentBoxInfo[] Box =
        {
            Present(1, Card, false), Present(2, Tile, false), Present(3, Item, false),
            Present(4, Gem, false), Present(5, Gold, true), Present(6, Ration, false),
            Present(7, Card, true),
        };

        private static long[] Ids(PresentBoxFilter filter)
        {
            return Box.Where(filter.Filter).Select(p => p.id).ToArray();
        }

        [Fact]
        public void TheBoxOpensOnEveryUnreceivedGift()
        {
            // J22: the filter the present box starts with (PresentBoxUIVariables.Init).
            var filter = new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.BeforeReceive);

            Assert.Equal(new long[] { 1, 2, 3, 4, 6 }, Ids(filter));
        }

        [Fact]
        public void EachCategoryTabSelectsItsTreasures()
        {
            Assert.Equal(new long[] { 1 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Captain, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 2 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Island, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 3 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Item, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 4 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.GemGold, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 5, 7 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.Received)));
            Assert.Equal(new long[] { 5 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.GemGold, SelectingPresentBoxGroup.Received)));
        }

        [Fact]
        public void TheBankKeepsTheFirstCopyOnAddAndTheLastOnOverwrite()
        {
            var bank = new PresentBoxInfoBank();
            bank.AddRange(new[] { Present(1, Card, false), Present(2, Gem, false) });
            bank.AddRange(new[] { Present(1, Card, true) });

            var receivedFilter = new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.Received);
            Assert.Equal(2, bank.Count);
            Assert.Equal(0, bank.FilteredCount(receivedFilter.GroupFilter));

            bank.Overwrite(new[] { Present(1, Card, true), Present(3, Item, true) });

            Assert.Equal(3, bank.Count);
            Assert.Equal(2, bank.FilteredCount(receivedFilter.GroupFilter));
            Assert.True(bank.GetDataById(1).Get().opened);
            Assert.True(bank.GetDataById(99).IsEmpty);
        }
    }
}
