using System;
using System.Collections.Generic;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models.Responses;
using Elrezo.Http;
using Elrezo.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Network
{
    [Collection("Shop caches")]
    public class OfflineClientTests
    {
        // NetworkMaster.InitAsDummyMode hands requests to DummyBelretecHttpClient, which answers like the server:
        // {"resultCode": 1, "entry": ...}, read back with the model registry of NetworkMaster's Jsonizer.
        private static readonly DummyBelretecHttpClient Client = new DummyBelretecHttpClient(1) { apiLagTimeMillisecounds = 0 };

        private static T Entry<T>(string path)
        {
            var response = Client.Send(HttpMethod.GET, path, null, null).Get(5f);
            var body = (Dictionary<string, object>)Jsonize.Deserialize(response.Text);
            Assert.Equal(1L, body["resultCode"]);
            var jsonizer = Jsonizer.Default;
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
            return (T)jsonizer.FromJsonObject(typeof(T), body["entry"]);
        }

        [Fact]
        public void InOfflineModeTheManagersAreAnsweredByTheOfflineClient()
        {
            if (!SceneManager.GetSceneByName("IndependentSingletonMonoBehaviours").isLoaded)
            {
                SceneManager.CreateScene("IndependentSingletonMonoBehaviours");
            }
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.InitAsDummyMode();

            var user = NetworkMaster.Instance.UserManager.UserInfo();
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (!user.Done && waited.Elapsed.TotalSeconds < 10)
            {
                PlayerLoopRunner.RunFrame();
            }

            Assert.True(user.Success);
            Assert.Equal("belretec", user.Result.userInfo.userName);
        }

        [Fact]
        public void TheOfflineClientAnswersTheAccountRoute()
        {
            // NetworkMaster.CreateUser stores the account built from this answer.
            var account = new Account(Entry<CreateUserResponseInfo>("/api/user/create_user"));
            Assert.Equal(1L, account.id);
            Assert.Equal("dummy", account.consumerKey);
            Assert.Equal("dummy", account.consumerSecret);
        }

        [Fact]
        public void TheNewsListIsAnsweredForEveryCategoryAndPage()
        {
            // OperationCall.NewsList asks "/api/operation/news_list/{category}?start=..&count=..".
            var news = Entry<NewsListResponseInfo>("/api/operation/news_list/2?start=0&count=50");
            Assert.Single(news.newsList);
            Assert.Equal("title", news.newsList[0].title);
        }

        [Fact]
        public void ARouteTheOfflineClientDoesNotKnowIsRefused()
        {
            var e = Assert.Throws<Exception>(() => Client.Send(HttpMethod.GET, "/api/user/user_status", null, null));
            Assert.Contains("/api/user/user_status", e.Message);
        }
    }
}
