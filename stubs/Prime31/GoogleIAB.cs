// Stand-in for Prime31's Google IAB plug-in (Prime31.GoogleIAB): a store with no billing behind it. Every purchase answers unpaid; only a test's own call puts a purchase in the inventory.
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public static class GoogleIAB
    {
        private static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();
        private static readonly List<GoogleSkuInfo> storeSkus = new List<GoogleSkuInfo>();
        private static bool autoVerifySignatures;

        /// <summary>Response code the store gives when billing is unavailable.</summary>
        public const int BillingUnavailable = 3;

        /// <summary>
        /// Binds to the store. The stand-in answers at once that billing is supported; nothing is
        /// ever charged.
        /// </summary>
        public static void init(string publicKey)
        {
            GoogleIABManager.RaiseBillingSupported();
        }

        public static void unbindService()
        {
        }

        public static void setAutoVerifySignatures(bool shouldVerify)
        {
            autoVerifySignatures = shouldVerify;
        }

        /// <summary>
        /// Answers with the purchases still owned and the known products among the asked ids.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            var asked = new HashSet<string>(skus ?? new string[0]);
            GoogleIABManager.RaiseQueryInventorySucceeded(
                ownedPurchases.ToList(),
                storeSkus.Where(s => asked.Contains(s.productId)).ToList());
        }

        /// <summary>
        /// No payment can be made here: the purchase fails and nothing is added to the inventory.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            GoogleIABManager.RaisePurchaseFailed("billing is unavailable: " + sku, BillingUnavailable);
        }

        /// <summary>
        /// Consumes an owned purchase of the product, so it leaves the inventory.
        /// </summary>
        public static void consumeProduct(string sku)
        {
            var purchase = ownedPurchases.FirstOrDefault(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.RaiseConsumePurchaseFailed("no purchase of " + sku + " is owned");
                return;
            }
            ownedPurchases.Remove(purchase);
            GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
        }

        /// <summary>
        /// For tests only: puts a purchase (for example one left unverified) into the inventory.
        /// </summary>
        public static void AddOwnedPurchaseForTest(GooglePurchase purchase)
        {
            ownedPurchases.Add(purchase);
        }

        /// <summary>
        /// For tests only: lists a product in the store.
        /// </summary>
        public static void AddSkuForTest(GoogleSkuInfo sku)
        {
            storeSkus.Add(sku);
        }

        /// <summary>
        /// For tests only: empties the inventory and the product list.
        /// </summary>
        public static void ResetForTest()
        {
            ownedPurchases.Clear();
            storeSkus.Clear();
        }
    }
}
