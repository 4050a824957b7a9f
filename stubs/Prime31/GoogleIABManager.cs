// Stand-in for Prime31's Google IAB event manager (Prime31.GoogleIABManager): the events that the GoogleIAB stand-in raises.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        /// <summary>
        /// Nothing in this stub raises this event, the query-failed event, the
        /// awaiting-verification event or the purchase-succeeded event. In the real plug-in, the
        /// store's replies raise them.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported()
        {
            billingSupportedEvent?.Invoke();
        }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            queryInventorySucceededEvent?.Invoke(purchases, skus);
        }

        internal static void RaisePurchaseFailed(string error, int response)
        {
            purchaseFailedEvent?.Invoke(error, response);
        }

        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            consumePurchaseSucceededEvent?.Invoke(purchase);
        }

        internal static void RaiseConsumePurchaseFailed(string error)
        {
            consumePurchaseFailedEvent?.Invoke(error);
        }
    }
}
