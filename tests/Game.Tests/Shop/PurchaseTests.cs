/*
 * Checks the shop's purchase controller in two ways. A product bought in the test run fails
 * without granting gems, and a store purchase never verified is sent to the server and then
 * consumed. The nested Server is mounted on TestServer and records each receipt and signature it
 * is asked to verify. Shop opens the Home scene and waits for the purchase database before handing
 * back the controller.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Network.API.Dummies;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Payment;
using Belretec.Shop;
using Belretec.Shop.Repository;
using Prime31;
using Xunit;

namespace Game.Tests.Shop
{
    [Collection("Shop caches")]
    public class PurchaseTests
    {
        /// <summary>The receipt route of the server, keeping each receipt it was asked to verify.</summary>
        public class Server
        {
            /// <summary>
            /// Each entry is the purchase data and signature joined by a space.
            /// </summary>
            public readonly List<string> Verified = new List<string>();
            public PaymentGoogleVerifyResponseInfo Answer;

            [MatchURL("/api/payment/payment_google_verify")]
            public PaymentGoogleVerifyResponseInfo Verify(Match match, string purchaseData, string signature)
            {
                // With the store fakes below, this gives "receipt signed".
                Verified.Add(purchaseData + " " + signature);
                return Answer;
            }
        }

        private static UserStatusInfo Status(int gem)
        {
            return new UserStatusInfo(new UserTreasureInfo(null, 0, gem, gem, 0, new List<OwnedItemInfo>()), new List<BoostInfo>());
        }

        /// <summary>The shop's purchase controller, once it and the store's listener have started.</summary>
        private static ShopPurchasePopupController Shop()
        {
            var shop = ShopPurchasePopupController.GetInstance(EngineScenes.Open(ScenePath.Home));
            // Purchases depend on the store's database, so the engine is stepped until
            // PurchaseController reports it ready.
            EngineScenes.RunUntil(() => PurchaseController.Instance.IsDatabaseInitialized);
            return shop;
        }

        [Fact]
        public void ARealMoneyProductStaysUnpaid()
        {
            // No answer is set, and this test expects no purchase to go through.
            using var offline = TestServer.Start(1).Mount(new Server());
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(Status(100)));
            var pack = new ShowcaseProductModel(new PaymentItemInfo { platformItemId = "gem_100", price = 120, gem = 100 }, 0);
            bool paid = false, failed = false;

            // Buy reports through its callbacks, which the assertions read.
            Shop().Buy(pack, 1, null, onSuccess: _ => paid = true, onFailure: _ => failed = true);

            Assert.False(paid);
            Assert.True(failed);
            // Gems stay at the 100 seeded, and the controller is left with no purchase in
            // progress.
            Assert.Equal(100, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            Assert.False(PurchaseController.Instance.IsPurchasing);
        }

        [Fact]
        public void APurchaseLeftInTheStoresInventoryIsVerifiedAndConsumed()
        {
            // The shop asks the store for its products (ShopPurchasePopupController.GetProductItems); the
            // store's inventory answer sends a purchase never verified to the server
            // (PurchaseEventListnerAndroid.CheckUnFinishedOperations) and consumes it.
            var server = new Server { Answer = new PaymentGoogleVerifyResponseInfo(Status(1100), null, new List<PaymentItemInfo>()) };
            using var offline = TestServer.Start(1).Mount(server);
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(Status(100)));
            // The purchase history is kept in a file from one run to the next, so each run has its own order.
            var orderId = Guid.NewGuid().ToString();
            // Cleared first so products and purchases from earlier runs are not present.
            GoogleIAB.ResetForTest();
            GoogleIAB.AddSkuForTest(new GoogleSkuInfo { productId = "gem_1000", title = "1000 gems", price = "¥980" });
            // The original JSON and signature are the pair the server is expected to verify.
            GoogleIAB.AddOwnedPurchaseForTest(new GooglePurchase { orderId = orderId, productId = "gem_1000", originalJson = "receipt", signature = "signed" });
            var consumed = new List<string>();
            Action<GooglePurchase> onConsumed = purchase => consumed.Add(purchase.orderId);
            GoogleIABManager.consumePurchaseSucceededEvent += onConsumed;
            List<ProductItem> products = null;
            try
            {
                EngineScenes.Run(Shop().GetProductItems(new List<PaymentItemInfo> { new PaymentItemInfo { platformItemId = "gem_1000" } }, p => products = p));
            }
            finally
            {
                // Unsubscribed and reset in finally, so neither the handler nor the fake inventory
                // outlives the test, even on failure.
                GoogleIABManager.consumePurchaseSucceededEvent -= onConsumed;
                GoogleIAB.ResetForTest();
            }

            Assert.Equal(new[] { "receipt signed" }, server.Verified);
            // Gems go from 100 to 1100, the figure in the server's status.
            Assert.Equal(1100, UserStatusCache.Instance.GetTreausreByEnum(TreasureEnum.Gem));
            // The leftover purchase is consumed exactly once.
            Assert.Equal(new[] { orderId }, consumed);
            // Only the one product requested is returned.
            Assert.Equal("gem_1000", Assert.Single(products).platformItemId);
        }
    }
}
