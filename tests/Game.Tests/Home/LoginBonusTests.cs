/*
 * Drives the login bonus path of the home screen against a local test server. The home decider
 * asks whether the bonus was received and opens the bonus screen when it was not. The screen then
 * receives it, fills its texts and hands the home argument back to the plane parent. Components
 * are built by hand in a throwaway scene, and their private fields are set by reflection in place
 * of a prefab. The server's Asked list records request paths in order, so each test can prove
 * which calls were made and how often.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Home;
using Belretec.Home.UI.HomeEntrance;
using Belretec.Login;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class LoginBonusTests
    {
        /// <summary>
        /// The bonus check travels as one entry inside the wrapped sequential call, so the wrapped
        /// path is the one the server answers.
        /// </summary>
        private const string Check = "/api/multi/wrapped_sequential", Receive = "/api/user/receive_login_bonus";

        /// <summary>
        /// Day 2 of the login bonus is three of item 7, "Potion"; day 9 has no bonus.
        /// </summary>
        private static void MakeBonusRows()
        {
            // Bonus row 20 is tied to the item row through loginBonusId, and itemType 7 leads to
            // the item named Potion; together they give the three texts asserted later.
            CardMaster.SetMaster<LoginBonusStorage, LoginBonusData>(new LoginBonusData { id = 20, sequence = 2, treasureType = (int)TreasureEnum.Item, quantity = 3, title = "Day 2", body = "Potions" });
            CardMaster.SetMaster<LoginBonusItemStorage, LoginBonusItemData>(new LoginBonusItemData { id = 1, loginBonusId = 20, itemType = 7 });
            CardMaster.SetMaster<ItemStorage, ItemData>(new ItemData { id = 7, itemType = 7, name = "Potion" });
            // The card and tile bonus tables are given no rows, so only the item row can match the
            // bonus.
            CardMaster.SetMaster<LoginBonusCardStorage, LoginBonusCardData>();
            CardMaster.SetMaster<LoginBonusTileStorage, LoginBonusTileData>();
        }

        private static WrappedSequentialResponseInfo Checked(bool received)
        {
            // A one-entry wrapped answer whose flag says whether the bonus is already received;
            // false sends the home decider to the bonus screen.
            return new WrappedSequentialResponseInfo(new List<ResponseInfoBase> { new CheckReceivedLoginBonusResponseInfo(received) });
        }

        private static PlaneUIDecider Decide(PlaneUIDecider decider)
        {
            // Decide is a coroutine; running it to its end is what fills UIName and UIArg.
            EngineScenes.Run(decider.Decide());
            return decider;
        }

        private static FieldInfo Field(object target, string field)
        {
            // Only private instance fields declared on the runtime type are found; a name that is
            // not there gives null, and Set then throws.
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        /// <summary>
        /// The screen the plane parent was last asked to open; its switcher, with no parts from
        /// the plane parent's prefab, goes no further than deciding it.
        /// </summary>
        private static PlaneUIDecider Opened(PlaneParentUIRoot plane)
        {
            return (PlaneUIDecider)Field(plane, "uiDeciderCache").GetValue(plane);
        }

        /// <summary>
        /// The plane parent holding the screen's argument, as its switcher does once the screen is
        /// open, and the login bonus root with the texts its prefab gives it.
        /// </summary>
        private static (PlaneParentUIRoot, LoginBonusUIRoot, Text[]) OpenBonusScreen(Scene scene, object uiArgument)
        {
            var planeObject = new GameObject("PlaneParentUI");
            SceneManager.MoveGameObjectToScene(planeObject, scene);
            var switcher = planeObject.AddComponent<PlaneParentUISwitcher>();
            var plane = planeObject.AddComponent<PlaneParentUIRoot>();
            // Both fields are private and are normally filled by the prefab and the switcher, so
            // reflection sets them here.
            Set(plane, "switcher", switcher);
            Set(switcher, "currentUIArgument", uiArgument);

            var screen = new GameObject("LoginBonusUI");
            SceneManager.MoveGameObjectToScene(screen, scene);
            var root = screen.AddComponent<LoginBonusUIRoot>();
            // Each name is used both for the new object and for the root's private field it goes
            // into; the array keeps the order title, body, reward name that the asserts compare
            // against.
            var texts = new[] { "titleText", "bodyText", "rewardNameText" }.Select(field =>
            {
                var text = new GameObject(field).AddComponent<Text>();
                Set(root, field, text);
                return text;
            }).ToArray();
            return (plane, root, texts);
        }

        [Fact]
        public void TheDaysFirstHomeOpensTheBonusWhichIsReceivedShownAndLeftForHome()
        {
            // The home decider, the login bonus screen and the way on to the home entrance.
            MakeBonusRows();
            using var server = TestServer.Start(7001);
            server.Answers[Check] = Checked(false);
            // The receive answer names day 2 and a present box of three of the item, matching the
            // rows made above.
            server.Answers[Receive] = new ReceiveLoginBonusResponseInfo(2, new PresentBoxInfo { id = 31, treasureType = (int)TreasureEnum.Item, quantity = 3 });
            // Kept as a reference so the test can check that this very object reaches the home
            // entrance after the bonus.
            var homeArgument = new HomeEntranceUIArgument(showNews: true);

            var decider = Decide(PlaneUIDecider.HomeDecider(homeArgument));
            // The check was answered false, so the decider turns to the bonus screen and not to
            // home.
            Assert.Equal(PlaneUIName.LoginBonus, decider.UIName);

            var scene = SceneManager.CreateScene("LoginBonusTests.Receive");
            try
            {
                var (plane, root, texts) = OpenBonusScreen(scene, decider.UIArg);
                // Preparing takes several frames, the receive call among them, so frames are
                // played until the root reports it is ready.
                EngineScenes.RunUntil(() => root.IsPrepared);
                // The reward name is the item name followed by x and the quantity: Potion and 3
                // give Potionx3.
                Assert.Equal(new[] { "Day 2", "Potions", "Potionx3" }, texts.Select(text => text.text));

                // Leaving the bonus screen asks the plane parent to open the home entrance.
                root.ClickBackButton();
                Assert.Equal(PlaneUIName.HomeEntrance, Opened(plane).UIName);
                Assert.Same(homeArgument, Opened(plane).UIArg);
                // Checked and received once: the way on to the home entrance asks nothing more.
                Assert.Equal(new[] { Check, Receive }, server.Asked);
            }
            finally
            {
                // Unloading in finally means a failed assert leaves no objects behind for the next
                // test in the shared Engine collection.
                SceneManager.UnloadScene(scene);
            }
        }

        [Fact]
        public void TheBonusIsCheckedOncePerDayAndUser()
        {
            using var server = TestServer.Start(7002);
            server.Answers[Check] = Checked(true);

            // The first decision asks the server and finds the bonus received; the second decides
            // without a request, which Single on Asked proves.
            Assert.Equal(PlaneUIName.HomeEntrance, Decide(PlaneUIDecider.HomeDecider()).UIName);
            Assert.Equal(PlaneUIName.HomeEntrance, Decide(PlaneUIDecider.HomeDecider()).UIName);
            Assert.Single(server.Asked);

            // Another player on the device is checked again the same day.
            NetworkMaster.Instance.SetAccessToken(7003, "user7003", "key", "secret");
            // Now that the access token belongs to user 7003, the earlier result does not count,
            // and the check goes to the server again and finds no bonus received.
            server.Answers[Check] = Checked(false);
            Assert.Equal(PlaneUIName.LoginBonus, Decide(PlaneUIDecider.HomeDecider()).UIName);
            Assert.Equal(2, server.Asked.Count);
        }

        [Fact]
        public void AHandedBonusForADayWithoutOneGoesStraightOnHome()
        {
            MakeBonusRows();
            using var server = TestServer.Start(7004);
            server.Answers[Check] = Checked(true);

            var scene = SceneManager.CreateScene("LoginBonusTests.NoBonus");
            try
            {
                // Day 9 has no bonus row and the answer carries no present, so the screen has
                // nothing to show.
                var (plane, root, texts) = OpenBonusScreen(scene, new LoginBonusArgument(new ReceiveLoginBonusResponseInfo(9, null)));
                // The screen moves on by itself, so frames run until the plane parent's last
                // request is for the home entrance.
                EngineScenes.RunUntil(() => Opened(plane).UIName == PlaneUIName.HomeEntrance);

                Assert.True(root.IsPrepared);
                // The texts stay empty because nothing was found for day 9.
                Assert.All(texts, text => Assert.Equal(string.Empty, text.text));
                Assert.Equal(PlaneUIName.HomeEntrance, Opened(plane).UIName);
                // The argument was built straight from a receive answer with no home argument in
                // it, so home opens with none.
                Assert.Null(Opened(plane).UIArg);
                // A handed bonus is not received again; the home decider checks as on any home.
                Assert.Equal(new[] { Check }, server.Asked);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }
    }
}
