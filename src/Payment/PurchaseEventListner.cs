/*
 * Provides the shared plumbing for platform purchase listeners and the product data they publish.
 * The abstract MonoBehaviour keeps the one purchase in progress in currentPurchase. On Start it
 * opens a SQLite purchase history and mirrors it in a dictionary keyed by transaction id. It also
 * offers helpers that write history, report failures and buy through the server directly.
 * Subclasses build setup, purchasing, item queries and recovery of unfinished purchases on these
 * members.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// A store product as shown to the user; the price is kept as text.
    /// </summary>
    public class ProductItem
    {
        public string name;
        public string explanation;
        public string price;
        public bool downloadable;
        public string platformItemId;

        public ProductItem()
        {
        }

        public ProductItem(string name, string explanation, string price, bool downloadable, string platformItemId)
        {
            this.name = name;
            this.explanation = explanation;
            this.price = price;
            this.downloadable = downloadable;
            this.platformItemId = platformItemId;
        }
    }

    public abstract class PurchaseEventListnerBase : MonoBehaviour
    {
        /// <summary>
        /// Receives the product list when loading ends, or null when no product data is available.
        /// </summary>
        public delegate void InitFinishedDelegate(List<ProductItem> products);

        /// <summary>
        /// Callbacks and target scene of the one purchase in progress, held until its outcome is
        /// reported.
        /// </summary>
        protected class PurchaseInfo
        {
            public PaymentItemInfo item;
            public int quantity;
            public Action<PaymentResponseModel, PaymentItemInfo> onSuccess;
            public Action<Exception> onFailure;
            public Scene targetScene;

            public PurchaseInfo(PaymentItemInfo item, int quantity, Scene targetScene,
                Action<PaymentResponseModel, PaymentItemInfo> onSuccess, Action<Exception> onFailure)
            {
                this.item = item;
                this.quantity = quantity;
                this.targetScene = targetScene;
                this.onSuccess = onSuccess;
                this.onFailure = onFailure;
            }
        }

        protected PurchaseInfo currentPurchase;
        protected TableOperation<PurchaseHistory> operation;
        /// <summary>
        /// In-memory copy of the history table keyed by identifier; Start replaces it with the
        /// database contents, and transaction lookups read from it rather than from the database.
        /// </summary>
        protected Dictionary<string, PurchaseHistory> cache = new Dictionary<string, PurchaseHistory>();

        /// <summary>
        /// Serialises history writes so the cache and the table are updated together.
        /// </summary>
        private readonly object lockObject = new object();

        protected PurchaseAPIObserver apiObserver;
        public bool IsDatabaseInitialized = false;

        public InitFinishedDelegate onInitFinished;

        public Scene TargetScene;

        public abstract void Init();

        public abstract bool Purchase(PaymentItemInfo item, int quantity, Scene targetScene, Action<PaymentResponseModel, PaymentItemInfo> onSuccess,
            Action<Exception> onFailure);

        public abstract void SetPurchaseItems(PaymentItemInfo[] items);
        protected abstract void CheckUnFinishedOperations(Action onFinish);

        protected virtual void Awake()
        {
            // Awake runs before Start, so this captures the scene the object was created in before
            // Start moves it; dialogs are opened in that scene.
            TargetScene = gameObject.scene;
        }

        void Start()
        {
            apiObserver = APIObserver.Create<PurchaseAPIObserver>();
            SceneManager.MoveGameObjectToScene(gameObject, ScenePath.IndependentSingletonMonoBehaviours.GetScene());
            InitializeDBOperations();
        }

        public bool IsPurchasing
        {
            // True while a PurchaseInfo is set, from Purchase until the call that clears it.
            get { return !(currentPurchase == null); }
        }

        void InitializeDBOperations()
        {
            // Opens the payment database, creates the PurchaseHistory table if it is missing and
            // loads every row into cache. operation stays null until this runs in Start, so
            // history writes depend on Start having run.
            var db = new DB(ResourceDir.GetAbsolutePath("Payment.sqlite"));
            var executor = new AutoTable(db);
            executor.AutoCreate<PurchaseHistory>();
            operation = db.GetOperation<PurchaseHistory>();
            
            var history = operation.GetAll();
            cache = new Dictionary<string, PurchaseHistory>();
            for (var i = 0; i < history.Count; i++)
            {
                cache[history[i].identifier] = history[i];
            }

            IsDatabaseInitialized = true;
        }

        public void UpdateHistoryInfo(string transactionId, string itemId, PurchaseState state)
        {
            lock (lockObject)
            {
                // An existing id only has its state changed; a new id inserts a row with id 0 and
                // the given item, then caches it.
                if (cache.ContainsKey(transactionId))
                {
                    var history = cache[transactionId];
                    history.state = (int) state;
                    operation.Update(history);
                }
                else
                {
                    var history = new PurchaseHistory(0, transactionId, itemId, (int) state);
                    operation.Insert(history);
                    cache[transactionId] = history;
                }
            }
        }

        protected void OnFailure(Exception exception, string message = null)
        {
            // With no message the caller is told at once. With a message the caller is told only
            // after the dialog closes, so IsPurchasing stays true while the dialog is shown.
            if (string.IsNullOrEmpty(message))
            {
                currentPurchase.onFailure(exception);
                currentPurchase = null;
            }
            else
            {
                var scene = currentPurchase.targetScene;
                CommonDialog.OpenDialog(message, scene, () =>
                {
                    currentPurchase.onFailure(exception);
                    currentPurchase = null;
                });
            }
        }

        /// <summary>
        /// Buys through the server by platform item id, with no store transaction and no history
        /// row, and does not touch currentPurchase.
        /// </summary>
        protected void PurchaseDirectly(PaymentItemInfo item, Action<PaymentResponseModel, PaymentItemInfo> onSuccess, Action<Exception> onFailure)
        {
            var paymentManager = NetworkMaster.Instance.PaymentManager;
            StartCoroutine(paymentManager.PurchaseDirectly(item.platformItemId).CoComplete(r =>
            {
                if (r.Success)
                {
                    Debug.Log("purchase success");
                    onSuccess(r.Result, item);
                }
                else
                {
                    Debug.Log("purchase failed");
                    onFailure(new PurchaseFailedException("purchase failed"));
                }
            }));
        }
    }
}
