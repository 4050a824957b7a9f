/*
 * Drives Google Play in-app billing through the Prime31 GoogleIAB plugin and links each store
 * result to server-side receipt verification and to the purchase history kept by the base class.
 * Enabling the component subscribes to the plugin's events and starts billing setup.
 * SetPurchaseItems waits for setup if needed, then queries the inventory. A successful query
 * stores the SKU and owned-purchase lists, replays any purchases the history does not mark
 * finished, and then hands the product list to onInitFinished. A purchase started with Purchase is
 * held in currentPurchase until the store or server outcome reaches its success or failure
 * callback, and verified or settled purchases are consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Payment.Models;
using Prime31;
using Elrezo;
using Elrezo.Concurrent;
using static Elrezo.FileIO.Dir;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Payment
{
    public class PurchaseEventListnerAndroid : PurchaseEventListnerBase
    {
        /// <summary>
        /// Set by the first billing support report, whether billing is supported or not; Init and
        /// SetPurchaseItems check it.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Filled by the last successful inventory query; both lists stay null until then, which
        /// CheckUnFinishedOperations and OnInitFinished test for.
        /// </summary>
        protected List<GoogleSkuInfo> products;
        protected List<GooglePurchase> purchases;

        /// <summary>
        /// One-shot continuation that the first billing support event runs and then clears.
        /// SetPurchaseItems assigns it, so a second call before setup replaces the first request.
        /// </summary>
        private event Action onInit;

        /// <summary>
        /// Passed to GoogleIAB.init in Init.
        /// </summary>
        private string androidBilingLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        private bool androidDetailLogging = true;
        /// <summary>
        /// Left false, so the plugin does not check signatures itself; receipts go to the server
        /// through VerifySignature instead.
        /// </summary>
        private bool androidAutoVerifySignatures;

        public PurchaseEventListnerAndroid()
        {
        }

        /// <summary>
        /// Releases the plugin's billing service connection when the app exits.
        /// </summary>
        void OnApplicationQuit()
        {
            Debug.Log("OnApplicationQuit");
            GoogleIAB.unbindService();
        }

        #region Event handling

        /// <summary>
        /// Handlers are attached before Init runs, so the support event raised by setup has a
        /// listener.
        /// </summary>
        void OnEnable()
        {
            // Listen to all events
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

            Init();
        }


        /// <summary>
        /// Removes exactly the handlers added in OnEnable; without this the static plugin events
        /// would keep calling into a disabled or destroyed component.
        /// </summary>
        void OnDisable()
        {
            // Remove all event handlers
            GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        }


        void billingSupportedEvent()
        {
            Debug.Log("billingSupportedEvent");
            initialized = true;
            if (onInit != null)
            {
                // Runs the parked SetPurchaseItems request, then clears it so it runs only once.
                onInit();
                onInit = null;
            }
        }


        void billingNotSupportedEvent(string error)
        {
            Debug.Log("billingNotSupportedEvent: " + error);
            // Setup counts as done even when billing is unsupported, so later SetPurchaseItems
            // calls query directly instead of waiting again.
            initialized = true;
            // The unsupported-billing dialog opens in TargetScene, the scene the listener was
            // created in.
            CommonDialog.OpenDialog("この端末はアプリ内課金をサポートしていません。", TargetScene, null);
            if (onInit != null)
            {
                onInit();
                onInit = null;
            }
        }


        void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            Debug.Log("queryInventorySucceededEvent. total purchases: " + purchases.Count + ", total skus: " +
                      skus.Count);
            // Both lists are kept for CheckUnFinishedOperations; the product list is published
            // only after every pending purchase has had its server reply.
            products = skus;
            this.purchases = purchases;
            CheckUnFinishedOperations(() => { OnInitFinished(); });
        }

        void queryInventoryFailedEvent(string error)
        {
            Debug.Log("queryInventoryFailedEvent: " + error);
            // On failure, products keeps its previous value, so the callback gets the earlier
            // list, or null if no query has succeeded.
            OnInitFinished();
        }

        void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " +
                      signature);
        }

        void purchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("purchaseSucceededEvent: " + purchase);
            Utils.logObject(purchase);
            // Read first because both dialogs below need the scene of the purchase that was
            // started.
            var scene = currentPurchase.targetScene;
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                // Records the order as pending before contacting the server, so the history shows
                // it NotFinished until verification settles it.
                UpdateHistoryInfo(purchase, PurchaseState.NotFinished);
                var userId = NetworkMaster.Instance.LoginData.UserId;
                // Purchase sends the current user id as the developer payload. A mismatch means
                // the purchase was not made for this logged-in user, so it is not sent for
                // verification.
                if (purchase.developerPayload == userId.ToString())
                {
                    SendPurchaseResultToServer(purchase);
                }
                else
                {
                    CommonDialog.OpenDialog("購入に失敗しました。", scene, null);
                }
            }
            else
            {
                CommonDialog.OpenDialog("購入はキャンセルされました。", scene, null);
            }
        }

        void purchaseFailedEvent(string error, int response)
        {
            Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
            // A failure with no purchase in progress is only logged.
            if (currentPurchase == null)
            {
                Debug.LogError("Unexpected event");
            }
            else
            {
                // Clearing currentPurchase ends the purchase, so IsPurchasing turns false and
                // Purchase accepts a new one.
                currentPurchase.onFailure(new PurchaseFailedException(error));
                currentPurchase = null;
            }
        }

        void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("consumePurchaseSucceededEvent: " + purchase);
            if (currentPurchase == null)
            {
                //Unexpected event
            }
            else
            {
            }
        }

        void consumePurchaseFailedEvent(string error)
        {
            Debug.Log("consumePurchaseFailedEvent: " + error);
        }

        #endregion

        // From PurchaseEventListnerBase

        public override void Init()
        {
            // After any support event this skips setup. Calls made before that event each call
            // init again.
            if (!initialized)
            {
                GoogleIAB.init(androidBilingLicenseKey);
                GoogleIAB.setAutoVerifySignatures(androidAutoVerifySignatures);
            }
        }

        public override bool Purchase(PaymentItemInfo item, int quantity, Scene targetScene,
            Action<PaymentResponseModel, PaymentItemInfo> onSuccess, Action<Exception> onFailure)
        {
            // Only one purchase can be in flight, because the single currentPurchase carries the
            // callbacks that the store events resolve.
            if (IsPurchasing)
            {
                return false;
            }

            currentPurchase = new PurchaseInfo(item, quantity, targetScene, onSuccess, onFailure);
            var userId = NetworkMaster.Instance.LoginData.UserId;
            // The user id becomes the developer payload that purchaseSucceededEvent compares
            // against.
            GoogleIAB.purchaseProduct(item.platformItemId, userId.ToString());
            return true;
        }

        //Check half-finished process because of internet connection problem or other, and purchase if not do.
        protected override void CheckUnFinishedOperations(Action onFinish)
        {
            // Needs a successful inventory query first; without one there is nothing to check, and
            // onFinish still runs so loading can complete.
            if (products == null || purchases == null)
            {
                Debug.Log("CheckUnFinishedOperations must be called after update existItems");
                onFinish.SafeCall();
                return;
            }

            // Product ids from the current query. An owned purchase whose product is not among
            // them is treated as an item no longer sold.
            var validProductSet = new HashSet<string>();
            for (int i = 0; i < products.Count; i++)
            {
                validProductSet.Add(products[i].productId);
            }

            // Counts verifications still waiting for a server reply, and the last reply runs
            // onFinish. For example, three pending purchases raise the count to 3; the replies
            // lower it to 2, 1 and 0, and only the third reply calls onFinish.
            int verifyCallCount = 0;
            // This listener's API observer is swapped in while the verifications run and removed
            // when the count reaches zero.
            OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.OverrideAPIObserver(apiObserver);
            for (int i = 0; i < purchases.Count; i++)
            {
                var transaction = purchases[i];
                // Uses the same key rule as UpdateHistoryInfo(GooglePurchase): the order id, or
                // the purchase token when the order id is empty. If the two rules differed, cache
                // lookups would miss and finished purchases would be replayed.
                var transactionKey = transaction.orderId.IsNullOrEmpty() ? transaction.purchaseToken : transaction.orderId;
                // A purchase counts as unfinished when it has no history row or its row is still
                // NotFinished; Finished and Failed rows are skipped.
                var isFinished = cache.ContainsKey(transactionKey) &&
                                 cache[transactionKey].state != (int) PurchaseState.NotFinished;
                if (!isFinished)
                {
                    Debug.Log("Unfinished transaction found: " + transaction);
                    if (validProductSet.Contains(transaction.productId))
                    {
                        var paymentManager = NetworkMaster.Instance.PaymentManager;
                        verifyCallCount++;
                        StartCoroutine(paymentManager.VerifySignature(transaction.originalJson, transaction.signature)
                            .CoComplete(r =>
                            {
                                verifyCallCount--;
                                // onFinish runs before this reply's own result is handled below.
                                // For the last reply, the product list can therefore be published
                                // before its dialog and consume call.
                                if (verifyCallCount == 0)
                                {
                                    OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.RemoveAPIObserver(
                                        apiObserver);
                                    onFinish.SafeCall();
                                }

                                if (r.Success)
                                {
                                    // Finished is recorded before consuming, so if the consume
                                    // does not happen, later checks still skip this purchase.
                                    UpdateHistoryInfo(transaction, PurchaseState.Finished);
                                    Debug.Log("Done: " + transaction);
                                    CommonDialog.OpenDialogL("保留になっていた購入が完了しました", TargetScene, null);
                                    GoogleIAB.consumeProduct(transaction.productId);
                                }
                                else
                                {
                                    switch (r.ErrorCode())
                                    {
                                        // The server reports the receipt as already verified or as
                                        // wrong, so the purchase is treated as settled: it is
                                        // marked Finished and consumed without telling the user.
                                        case ErrorCode.AlreadyVerifiedReceiptData:
                                        case ErrorCode.WrongReceiptData:
                                            UpdateHistoryInfo(transaction, PurchaseState.Finished);
                                            GoogleIAB.consumeProduct(transaction.productId);
                                            break;
                                        default:
                                            // Any other error leaves the row NotFinished and the
                                            // purchase unconsumed, so the next inventory query
                                            // verifies it again.
                                            CommonDialog.OpenDialogL("保留中の購入処理が\n完了出来ませんでした。\n心当たりがある場合はサポートまで\nご連絡ください。",
                                                TargetScene, null);
                                            break;
                                    }
                                }
                            }));
                    }
                    else
                    {
                        // For a product no longer offered, the user is told, the row is marked
                        // Failed and the purchase is consumed, so it is not checked again.
                        CommonDialog.OpenDialogL("販売終了した商品の購入が\n途中で失敗している可能性があります。\n心当たりがある場合はサポートまで\nご連絡ください。", TargetScene,
                            null);
                        UpdateHistoryInfo(transaction, PurchaseState.Failed);
                        GoogleIAB.consumeProduct(transaction.productId);
                    }
                }
            }

            // Handles the case where nothing was sent for verification, including an empty
            // purchase list; onFinish then runs before this method returns.
            if (verifyCallCount == 0)
            {
                onFinish.SafeCall();
            }
        }

        public override void SetPurchaseItems(PaymentItemInfo[] items)
        {
            // Before setup, the request is parked in onInit and run by the first support event.
            if (!initialized)
            {
                onInit =
                    () => { SetPurchaseItemsInternal(items); };
                Init();
                return;
            }

            SetPurchaseItemsInternal(items);
        }

        void OnInitFinished()
        {
            if (products != null)
            {
                // Each queried SKU becomes a ProductItem that is always marked downloadable.
                var productItems = products.Select(s => new ProductItem(s.title, s.description,
                        s.price, true, s.productId))
                    .ToList();
                onInitFinished(productItems);
            }
            else
            {
                onInitFinished(null);
            }

            // Cleared after one call, so a later query notifies nobody unless a caller assigns
            // onInitFinished again.
            onInitFinished = null;
        }

        void SetPurchaseItemsInternal(PaymentItemInfo[] items)
        {
            // Queries by platform item id, in the order given.
            var ids = new string[items.Length];
            for (var i = 0; i < items.Length; i++)
            {
                ids[i] = items[i].platformItemId;
            }

            GoogleIAB.queryInventory(ids);
        }

        void SendPurchaseResultToServer(GooglePurchase purchase)
        {
            var paymentManager = NetworkMaster.Instance.PaymentManager;
            // Uses the same observer override as CheckUnFinishedOperations, removed as soon as the
            // single reply arrives.
            OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.OverrideAPIObserver(apiObserver);
            StartCoroutine(paymentManager.VerifySignature(purchase.originalJson, purchase.signature)
                .CoComplete(r =>
                {
                    OneSceneSingletonMonoBehaviour<ErrorHandlingController>.Instance.RemoveAPIObserver(apiObserver);
                    if (r.Success)
                    {
                        // Finished is recorded before consuming and before the caller's onSuccess,
                        // so CheckUnFinishedOperations will not replay this grant.
                        UpdateHistoryInfo(purchase, PurchaseState.Finished);
                        GoogleIAB.consumeProduct(purchase.productId);
                        // A success with no purchase in progress is only logged; the verified
                        // purchase has still been recorded and consumed.
                        if (currentPurchase != null)
                        {
                            currentPurchase.onSuccess(r.Result, currentPurchase.item);
                            currentPurchase = null;
                        }
                        else
                        {
                            Debug.LogError("Unexpected event");
                            currentPurchase = null;
                        }
                    }
                    else
                    {
                        var scene = currentPurchase.targetScene;
                        switch (r.ErrorCode())
                        {
                            case ErrorCode.AlreadyVerifiedReceiptData:
                                // An already-verified receipt shows a dialog, is reported as
                                // cancelled once the dialog closes, and is consumed.
                                OnFailure(new PurchaseCancelledException(r.Error.Message), "既に購入済みです。");
                                GoogleIAB.consumeProduct(purchase.productId);
                                break;
                            case ErrorCode.WrongReceiptData:
                                // A rejected receipt is reported as failed at once, without a
                                // dialog here, and is consumed.
                                OnFailure(new PurchaseFailedException(r.Error.Message));
                                GoogleIAB.consumeProduct(purchase.productId);
                                break;
                            default:
                                // Any other error leaves the purchase NotFinished; retry sends it
                                // again, and giving up reports BelretecServerCommunicationException
                                // while the history row stays pending.
                                CommonDialog.OpenChoiceDialog("購入情報のサーバーへの送信時\nにエラーが発生しました。\nリトライします。", scene,
                                    () => { SendPurchaseResultToServer(purchase); },
                                    () =>
                                    {
                                        currentPurchase.onFailure(new BelretecServerCommunicationException(r.Error,
                                            purchase));
                                        currentPurchase = null;
                                    });
                                break;
                        }
                    }
                }));
        }

        /// <summary>
        /// Applies the same order-id-or-token key as CheckUnFinishedOperations, so rows written
        /// here are found there.
        /// </summary>
        void UpdateHistoryInfo(GooglePurchase purchase, PurchaseState state)
        {
            if (!purchase.orderId.IsNullOrEmpty())
            {
                UpdateHistoryInfo(purchase.orderId, purchase.productId, state);
            }
            else
            {
                UpdateHistoryInfo(purchase.purchaseToken, purchase.productId, state);
            }
        }
    }

    /// <summary>
    /// Reported when the user stops retrying server verification. It carries the server error and
    /// the store purchase, which stays unconsumed and NotFinished.
    /// </summary>
    public class BelretecServerCommunicationException : Exception
    {
        public Exception error;
        public GooglePurchase purchase;

        public BelretecServerCommunicationException(Exception error, GooglePurchase purchase) : base(
            "Communication with Belretec server failed")
        {
            this.error = error;
            this.purchase = purchase;
        }
    }

    /// <summary>
    /// Used here for a receipt the server had already verified.
    /// </summary>
    public class PurchaseCancelledException : Exception
    {
        public PurchaseCancelledException(string error) : base(error)
        {
        }
    }

    /// <summary>
    /// Carries store failures and rejected receipts to the caller's onFailure.
    /// </summary>
    public class PurchaseFailedException : Exception
    {
        public PurchaseFailedException(string error) : base(error)
        {
        }
    }
}
