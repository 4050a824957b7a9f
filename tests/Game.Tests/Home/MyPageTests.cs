/*
 * Tests two My page features against a local test server. A rename must update both the cached
 * user profile and the stored login data, and the page must refuse a name that starts with a
 * space. The battle log must give back its rows in the order and with the fields the server sent.
 * Page components are built by hand in a temporary scene, and their private fields are set by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.MyPage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    [Collection("Engine")]
    public class MyPageTests
    {
        private static UserInfo User(string name)
        {
            // Only the id and the name matter to these tests; the id is the same number the server
            // is started with.
            return new UserInfo(7101, name, string.Empty, 200, 50, 0, 0, 1510, string.Empty, 3, 1600);
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void ARenameIsKeptInTheProfileAndTheStoredAccountAndALeadingSpaceIsNeverSent()
        {
            // The name saved from My page (MyPageUIRoot.SaveName) or ModifyNameUI.
            using var server = TestServer.Start(7101);
            server.Answers["/api/user/modify_name"] = new ModifyNameResponseInfo(User("Nine Tails"));
            // The cache starts with the old name, so the asserts below show the rename replaced
            // it.
            UserInfoCache.Instance.Set(new UserResponseInfo(User("user7101")));

            var saved = false;
            // ModifyNameEnumerator is a coroutine, so it is started on the runner, and frames are
            // played until its callback reports success.
            CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.UserManager.ModifyNameEnumerator("Nine Tails", result => saved = result.Success));
            EngineScenes.RunUntil(() => saved);

            Assert.Equal("Nine Tails", UserInfoCache.Instance.SafeGet().Get().userInfo.userName);
            // A new LoginData reads the stored account, which shows the name was written there and
            // not only cached.
            Assert.Equal("Nine Tails", new LoginData().UserName);

            var scene = SceneManager.CreateScene("MyPageTests.Rename");
            try
            {
                var page = new GameObject("MyPageUI");
                SceneManager.MoveGameObjectToScene(page, scene);
                var root = page.AddComponent<MyPageUIRoot>();
                var builder = page.AddComponent<MyPlayerInfoBuilder>();
                builder.playerName = new GameObject("name").AddComponent<InputField>();
                Set(root, "myPlayerInfoBuilder", builder);
                // beforeChangeName is the value SaveName puts back when it refuses the input.
                Set(root, "beforeChangeName", "Nine Tails");

                // The leading space is what makes the page refuse this name.
                builder.playerName.text = " Nine";
                root.SaveName();

                // Refused on the page: the field goes back to the saved name and nothing is sent.
                Assert.Equal("Nine Tails", builder.playerName.text);
                // Asked still holds only the rename made through the manager above, so SaveName
                // sent nothing.
                Assert.Equal(new[] { "/api/user/modify_name" }, server.Asked);
            }
            finally
            {
                SceneManager.UnloadScene(scene);
            }
        }

        [Fact]
        public void TheBattleLogHoldsTheHistoriesInTheServersOrder()
        {
            // The rows BattleLogUIRoot lists, from MyPageManager.BattleLogRequest.
            using var server = TestServer.Start(7102);
            // One card serves both rows: it is the first row's own card and the second row's enemy
            // card.
            var card = new BattleHistoryCardInfo { cardId = 1, color = 2, living = true };
            // The server lists the later battle first, and the asserts expect the same order back.
            server.Answers["/api/battle/histories"] = new HistoriesResponseInfo(new List<BattleHistoryInfo>
            {
                new BattleHistoryInfo(new DateTime(2026, 3, 5, 9, 7, 0), 1, 4, 1510, new List<BattleHistoryCardInfo> { card }, 42, "Rival", 1490, new List<BattleHistoryCardInfo>()),
                new BattleHistoryInfo(new DateTime(2026, 3, 4, 22, 0, 0), 2, 5, 1500, new List<BattleHistoryCardInfo>(), 43, "Friend", 1200, new List<BattleHistoryCardInfo> { card }),
            });

            List<BattleHistoryInfo> rows = null;
            // CoComplete hands over the finished result; rows stays null until then, which is what
            // ends the frame loop.
            CoroutineRunner.Instance.SafeStartCoroutine(NetworkMaster.Instance.MyPageManager.BattleLogRequest().CoComplete(result => rows = result.Result.histories));
            EngineScenes.RunUntil(() => rows != null);

            Assert.Equal(new[] { "Rival", "Friend" }, rows.Select(row => row.enemyName));
            Assert.Equal(new[] { 42L, 43L }, rows.Select(row => row.enemyUserId));
            Assert.Equal(new[] { 4, 5 }, rows.Select(row => row.result));
            Assert.Equal(new DateTime(2026, 3, 5, 9, 7, 0), rows[0].date);
            // Single checks that the first row has exactly one own card and returns it, so its
            // color 2 can be read.
            Assert.Equal(2, Assert.Single(rows[0].selfCards).color);
            Assert.Empty(rows[1].selfCards);
        }
    }
}
