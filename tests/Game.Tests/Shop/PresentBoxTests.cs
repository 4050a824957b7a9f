/*
 * Checks the present box's tab filters, the bank that holds presents by id, and a card claim
 * through the offline server. Present builds gifts that differ only in id, treasure type and
 * opened flag, and Box is the fixed set the filter test runs over. The nested Server is mounted on
 * TestServer for the card test. Its list route returns the test's unreceived presents, and its
 * claim route records the ids and returns the prepared answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.PresentBox;
using Game.Tests.Card;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class PresentBoxTests
    {
        /// <summary>
        /// Shorthands for the treasure types; the island treasure is filed under the Tile name.
        /// </summary>
        private const int Card = (int)TreasureEnum.Card, Tile = (int)TreasureEnum.Island, Item = (int)TreasureEnum.Item, Gem = (int)TreasureEnum.Gem, Gold = (int)TreasureEnum.Gold, Ration = (int)TreasureEnum.Ration;

        /// <summary>The present routes of the server: the unreceived box and the claim, keeping the ids claimed.</summary>
        public class Server
        {
            /// <summary>
            /// Stays null until a claim reaches the route.
            /// </summary>
            public long[] Claimed;
            public List<PresentBoxInfo> Unreceived;
            public ReceiveResponseInfo Answer;

            [MatchURL("/api/present/unopen_box_list")]
            public UnopenBoxListResponseInfo UnopenBoxList()
            {
                // The count in the answer is the size of the list handed back.
                return new UnopenBoxListResponseInfo(Unreceived.Count, Unreceived);
            }

            [MatchURL("/api/present/receive")]
            public ReceiveResponseInfo Receive(long[] presentBoxIds)
            {
                Claimed = presentBoxIds;
                // Returned as is, so a test sets it before claiming.
                return Answer;
            }
        }

        private static PresentBoxInfo Present(long id, int treasureType, bool opened)
        {
            // Each present has a quantity of 1, and both dates are DateTime.MinValue.
            return new PresentBoxInfo(id, "title", "body", treasureType, 1, opened,
                DateTime.MinValue, DateTime.MinValue, null, null, null, 0);
        }

        /// <summary>
        /// Presents 5 and 7 are opened and the others are not. There is one unreceived gift of each
        /// type, and no tab but All covers the ration.
        /// </summary>
        private static readonly PresentBoxInfo[] Box =
        {
            Present(1, Card, false), Present(2, Tile, false), Present(3, Item, false),
            Present(4, Gem, false), Present(5, Gold, true), Present(6, Ration, false),
            Present(7, Card, true),
        };

        private static long[] Ids(PresentBoxFilter filter)
        {
            // The filter's Filter serves as the predicate, and Box's order is kept in the result.
            return Box.Where(filter.Filter).Select(p => p.id).ToArray();
        }

        [Fact]
        public void EachCategoryTabSelectsItsTreasures()
        {
            // The box opens on every unreceived gift (PresentBoxUIVariables.Init); the tabs narrow it.
            Assert.Equal(new long[] { 1, 2, 3, 4, 6 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 1 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Captain, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 2 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Island, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 3 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.Item, SelectingPresentBoxGroup.BeforeReceive)));
            // Present 4 is the gems. Gold present 5 is opened, so it shows only in the received
            // group.
            Assert.Equal(new long[] { 4 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.GemGold, SelectingPresentBoxGroup.BeforeReceive)));
            Assert.Equal(new long[] { 5, 7 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.Received)));
            // Of the received presents, 5 (gold) falls under GemGold, and card 7 does not.
            Assert.Equal(new long[] { 5 }, Ids(new PresentBoxFilter(SelectingPresentBoxCategory.GemGold, SelectingPresentBoxGroup.Received)));
        }

        [Fact]
        public void TheBankKeepsTheFirstCopyOnAddAndTheLastOnOverwrite()
        {
            var bank = new PresentBoxInfoBank();
            bank.AddRange(new[] { Present(1, Card, false), Present(2, Gem, false) });
            // The second copy of id 1 is opened but is ignored, as the count of 2 and no received
            // entries show.
            bank.AddRange(new[] { Present(1, Card, true) });

            var receivedFilter = new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.Received);
            Assert.Equal(2, bank.Count);
            Assert.Equal(0, bank.FilteredCount(receivedFilter.GroupFilter));

            // Overwrite replaces id 1 with its opened copy and adds id 3, giving three entries,
            // two of them received.
            bank.Overwrite(new[] { Present(1, Card, true), Present(3, Item, true) });

            Assert.Equal(3, bank.Count);
            Assert.Equal(2, bank.FilteredCount(receivedFilter.GroupFilter));
            Assert.True(bank.GetDataById(1).Get().opened);
            // An unknown id gives an empty result rather than throwing.
            Assert.True(bank.GetDataById(99).IsEmpty);
        }

        [Fact]
        public void ACardPresentIsClaimedWhileTheCardListHasRoomForIt()
        {
            // PresentBoxCache lists the unreceived box from the server; a claim asks whether the cards fit
            // (PresentBoxUIUtility.CanGetCards), goes through PresentManager.ReceiveEnumerator, and the claiming
            // state then overwrites the box with the answer's presents.
            // Eight of the player's owned cards count (captains only), and nine fit.
            CardMaster.SetPlayer();
            UserInfoCache.Instance.Set(new UserResponseInfo(new UserInfo(1, "user", "", 9, 50, 0, 0, 1, "", 0, 1)));
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(
                new UserTreasureInfo(null, 0, 0, 0, 0, new List<OwnedItemInfo>()), new List<BoostInfo>())));
            // The card reward carries owned card 110 of the OtherHero card.
            var card = new RewardTreasureInfo(new TreasureInfo(Card, 0, 1, null, null, null), false, null,
                new OwnedCardInfo(110, CardMaster.OtherHero, 0, 1, false, 1));
            var server = new Server
            {
                Unreceived = new List<PresentBoxInfo> { Present(1, Card, false) },
                Answer = new ReceiveResponseInfo(new List<PresentBoxInfo> { Present(1, Card, true) }, new List<RewardTreasureInfo> { card },
                    new UserTreasureInfo(null, 0, 0, 0, 0, new List<OwnedItemInfo>())),
            };
            // The mount is disposed when the test method ends.
            using var offline = TestServer.Start(1).Mount(server);
            EngineScenes.Open(ScenePath.Home);
            var box = PresentBoxCache.Instance;
            // Cleared so the listing has to come from the server's unreceived box.
            box.Clear();
            List<long> listed = null;
            EngineScenes.Run(box.GetList(1, result => listed = result.PresentBoxIds,
                new PresentBoxFilter(SelectingPresentBoxCategory.All, SelectingPresentBoxGroup.BeforeReceive)));
            // The listing gives back the server's one unreceived present.
            Assert.Equal(new long[] { 1 }, listed);
            // With eight counted and nine fitting, one more card fits and two do not.
            Assert.True(PresentBoxUIUtility.CanGetCards(1));
            Assert.False(PresentBoxUIUtility.CanGetCards(2));

            EngineScenes.Run(NetworkMaster.Instance.PresentManager.ReceiveEnumerator(listed, result => box.Overwrite(result.Result.presentBoxList)));

            // The listed ids are what the server is asked to claim.
            Assert.Equal(new long[] { 1 }, server.Claimed);
            // The answer's card now appears among the owned cards under id 110.
            Assert.Equal(CardMaster.OtherHero, CardMaster.OwnedCard(110).cardId);
            // With the claimed card the list is full, so even one more no longer fits.
            Assert.False(PresentBoxUIUtility.CanGetCards(1));
            // After the overwrite, the box holds the opened copy from the answer.
            Assert.True(box.GetDataById(1).Get().opened);
        }
    }
}
