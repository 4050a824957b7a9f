using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Payment;
using Belretec.Payment.Models;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Engine")]
    public class PurchaseTests
    {
        [Fact]
        public void AStorePurchaseStaysUnpaid()
        {
            var path = ScenePath.IndependentSingletonMonoBehaviours;
            if (!path.GetScene().isLoaded)
            {
                SceneManager.LoadSceneAsync(path.sceneName, LoadSceneMode.Additive);
                for (var i = 0; i < 10 && !path.GetScene().isLoaded; i++)
                {
                    PlayerLoopRunner.RunFrame();
                }
            }
            NetworkMaster.Instance.InitAsDummyMode();
            var controller = PurchaseController.Instance;
            var item = new PaymentItemInfo { platformItemId = "gem_100", price = 120, gem = 100 };
            PaymentResponseModel paid = null;
            Exception failure = null;

            var started = controller.Purchase(item, 1, default, (result, _) => paid = result, e => failure = e);

            Assert.True(started);
            Assert.Null(paid);
            Assert.IsType<PurchaseFailedException>(failure);
            Assert.False(controller.IsPurchasing);
        }
    }
}
