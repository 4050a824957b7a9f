/*
 * Checks the offline client in two ways. Through NetworkMaster in dummy mode, the user manager's
 * call completes with the client's canned user. Called directly, the client throws for a route it
 * has no answer for.
 */
using System;
using Belretec.Network;
using Belretec.Network.API.Dummies;
using Elrezo.Http;
using UnityEngine;
using Xunit;

namespace Game.Tests.Network
{
    [Collection("Shop caches")]
    public class OfflineClientTests
    {
        // NetworkMaster.InitAsDummyMode hands requests to DummyBelretecHttpClient, which answers like the server.
        private static readonly DummyBelretecHttpClient Client = new DummyBelretecHttpClient(1) { apiLagTimeMillisecounds = 0 };

        [Fact]
        public void InOfflineModeTheManagersAreAnsweredByTheOfflineClient()
        {
            EngineScenes.LoadSingletons();
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.InitAsDummyMode();

            var user = NetworkMaster.Instance.UserManager.UserInfo();
            // UserInfo returns a future that finishes only as the engine is stepped, so the loop
            // keeps running until it is done.
            EngineScenes.RunUntil(() => user.Done);

            Assert.True(user.Success);
            Assert.Equal("belretec", user.Result.userInfo.userName);
        }

        [Fact]
        public void ARouteTheOfflineClientDoesNotKnowIsRefused()
        {
            // Assert.Throws matches the exact type, so the refusal has to be a plain Exception.
            var e = Assert.Throws<Exception>(() => Client.Send(HttpMethod.GET, "/api/user/user_status", null, null));
            Assert.Contains("/api/user/user_status", e.Message);
        }
    }
}
