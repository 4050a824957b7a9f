/*
 * Routes shop purchases to one of three back ends and reports each outcome through callbacks. Buy
 * picks the path from the product's API type. Real-money items go through PurchaseController.
 * Card-slot extension and game-resource items go to NetworkMaster managers, whose enumerators are
 * run by CoroutineRunner. Outcomes are reported by handing onFinish to onSuccess or onFailure when
 * those are given; otherwise onFinish is usually called directly or passed to a dialog. Start must
 * run before GetProductItems gets past its first wait. OpenConfirmation is the entry from the
 * product list that opens the matching popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Network;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Payment;
using UnityEngine;

namespace Belretec.Shop
{
    /// <summary>
    /// ショップ購入処理のコントローラ。
    /// </summary>
    public class ShopPurchasePopupController : SingletonMonoBehaviour<ShopPurchasePopupController>, IAutoCreate
    {
        /// <summary>
        /// Taken from PurchaseController.Instance in Start, which also points its TargetScene at
        /// this object's scene; every real-money call below goes through it.
        /// </summary>
        private PurchaseController purchaseController;
        /// <summary>
        /// Set as the last step of Start; GetProductItems polls it so that it never uses
        /// purchaseController before Start has assigned it.
        /// </summary>
        private bool IsStarted;
        void Start()
        {
            if (this.purchaseController == null)
            {
                this.purchaseController = PurchaseController.Instance;
                this.purchaseController.TargetScene = gameObject.scene;
            }

            if (this.purchaseController == null)
            {
                Debug.LogError("cannot add component PurchaseController");
            }
            this.IsStarted = true;
        }
        /// <summary>
        /// 課金商品の情報を取得し、onFinish に渡す。
        /// </summary>
        public IEnumerator GetProductItems(List<PaymentItemInfo> paymentItems, Action<List<ProductItem>> onFinish)
        {
            // This coroutine first waits frame by frame until Start has run and the purchase
            // database is initialized, and only then asks for products.
            while (!IsStarted)
            {
                yield return null;
            }
            while (!purchaseController.IsDatabaseInitialized)
            {
                yield return null;
            }

            // Cleared by the onInitFinished handler. The loop at the end keeps the coroutine alive
            // until then, so a caller that yields on it resumes only after onFinish has received
            // the products.
            bool isPurchaseControllerReceiving = true;

            // The handler is attached before SetPurchaseItems, so a result raised during that call
            // is still caught.
            purchaseController.onInitFinished += (products) =>
            {
                onFinish.SafeCall(products);
                isPurchaseControllerReceiving = false;
            };

            purchaseController.SetPurchaseItems(paymentItems.ToArray());

            while (isPurchaseControllerReceiving)
            {
                yield return null;
            }
        }
        /// <summary>
        /// 購入確認を開く。
        /// </summary>
        public void OpenConfirmation(Repository.ShowcaseProductModel model)
        {
            // 食料は補給ポップアップを開く
            var type = model.treasure.TreasureType;
            // Rations skip the product confirm popup and open the supply popup instead: Gem cost
            // when the price is paid in gems, Item cost for any other price type.
            if (type == Common.Enum.TreasureEnum.Ration)
            {
                var costType =
                    model.price.treasureType == Common.Enum.TreasureEnum.Gem
                        ? UI.Canvas.RationSupplyCost.Gem
                        : UI.Canvas.RationSupplyCost.Item;
                UI.Canvas.RationSupplyPopupUI.Open(gameObject.scene, costType);
                return;
            }

            // Every other treasure type uses the generic confirm popup in this object's scene.
            UI.Parts.ShopProductPurchaseUI.OpenProductConfirmPopup(model, gameObject.scene);
        }
        /// <summary>
        /// 購入開始。
        /// </summary>
        public void Buy(Repository.ShowcaseProductModel showcaseProductModel, int quantity, Action onFinish, Action<Action> onSuccess = null, Action<Action> onFailure = null)
        {
            // Dispatches on apiType; GameResource and any unlisted value share the default
            // game-resource path.
            switch (showcaseProductModel.apiType)
            {
                case Repository.ShopProductAPIType.RealMoney:
                    this.CallPaymentAPI(showcaseProductModel, quantity, onFinish, onSuccess, onFailure);
                    break;
                case Repository.ShopProductAPIType.ExtendOwnedCardsMax:
                    this.CallExtendOwnedCardsMaxAPI(onFinish, onSuccess, onFailure);
                    break;
                case Repository.ShopProductAPIType.GameResource:
                default:
                    this.CallPurchaseGameResourceAPI(showcaseProductModel, quantity, onFinish, onSuccess, onFailure);
                    break;
            }
        }

        private void CallPaymentAPI(Repository.ShowcaseProductModel model, int quantity, Action onFinish, Action<Action> onSuccess, Action<Action> onFailure)
        {
            // Without payment info nothing is purchased and none of the callbacks run, so onFinish
            // is not called on this path.
            if (model.paymentItemInfo == null)
            {
                Debug.LogError("missing PaymentItemInfo");
                return;
            }

            // A false return means no purchase was started. Success and failure otherwise arrive
            // later through the two lambdas, which capture this call's callbacks.
            bool success = purchaseController.Purchase(
                model.paymentItemInfo,
                quantity,
                gameObject.scene,
                (ret, item) => this.OnPurchaseSuscess(ret, item, onFinish, onSuccess),
                (exception) => this.OnPurchaseFailure(exception, onFinish, onFailure)
            );
            // When no purchase was started, onFailure gets onFinish if it is given; otherwise a
            // dialog saying a purchase is being processed opens with onFinish.
            if (!success)
            {
                if (onFailure != null)
                {
                    onFailure.SafeCall(onFinish);
                }
                else
                {
                    CommonDialog.OpenDialog("購入処理中です。しばらくお待ち下さい", gameObject.scene, onFinish);
                }
            }
        }

        private void OnPurchaseSuscess(Payment.Models.PaymentResponseModel result, PaymentItemInfo item, Action onFinish, Action<Action> onSuccess)
        {
            // The response updates the local cache before any callback runs, so UI refreshed from
            // onSuccess or onFinish sees the purchase.
            result.UpdateCache();

            // Sku, JPY currency and price are added as parameters before the LTV send with fixed
            // id 8471. A purchase event then reports the item in JPY with a count of 1.
            FoxPlugin.addParameter("_sku", item.platformItemId);
            FoxPlugin.addParameter("_currency", "JPY");
            FoxPlugin.addParameter("_price", item.price.ToString());
            FoxPlugin.sendLtv(8471);
            FoxPlugin.sendEventPurchase("purchase", null, null, null, item.platformItemId, item.Name, item.price, 1, "JPY");

            // When onSuccess is given it receives onFinish and decides when onFinish runs.
            if (onSuccess != null)
            {
                onSuccess.SafeCall(onFinish);
            }
            else
            {
                onFinish.SafeCall();
            }
        }

        private void OnPurchaseFailure(Exception exception, Action onFinish, Action<Action> onFailure)
        {
            // The exception is only logged here; when onFailure is given it alone handles the
            // failure and no dialog opens.
            Debug.Log(exception.ToString());

            if (onFailure != null)
            {
                onFailure.SafeCall(onFinish);
                return;
            }

            // A server communication error tells the user the item will be granted the next time
            // this screen opens. A cancelled purchase shows nothing and leaves onFinish uncalled.
            // Every other failure shows the same purchase-failed dialog.
            if (exception is BelretecServerCommunicationException)
            {
                CommonDialog.OpenDialog("通信に失敗しました\n次回この画面を開いた際に商品が付与されます", gameObject.scene, onFinish);
            }
            else if (exception is PurchaseCancelledException) { }
            else if (exception is PurchaseFailedException)
            {
                CommonDialog.OpenDialog("購入に失敗しました", gameObject.scene, onFinish);
            }
            else
            {
                CommonDialog.OpenDialog("購入に失敗しました", gameObject.scene, onFinish);
            }
        }

        private void CallExtendOwnedCardsMaxAPI(Action onFinish, Action<Action> onSuccess, Action<Action> onFailure)
        {
            // The card-slot extension request takes no product or quantity; result.Success chooses
            // between the success and failure callbacks.
            CoroutineRunner.Instance.SafeDoOnNextFrame(
                NetworkMaster.Instance.UserManager.AddExtendMaxOwnedCardEnumerator(result =>
                {
                    if (result.Success)
                    {
                        if (onSuccess != null)
                        {
                            onSuccess.SafeCall(onFinish);
                        }
                        else
                        {
                            onFinish.SafeCall();
                        }
                    }
                    else
                    {
                        if (onFailure != null)
                        {
                            onFailure.SafeCall(onFinish);
                        }
                        else
                        {
                            // A failure with no onFailure opens a PopUp.SafeOpenDialog that
                            // receives onFinish.
                            PopUp.SafeOpenDialog("購入に失敗しました", gameObject.scene, onFinish);
                        }
                    }
                })
            );
        }

        private void CallPurchaseGameResourceAPI(Repository.ShowcaseProductModel model, int quantity, Action onFinish, Action<Action> onSuccess, Action<Action> onFailure)
        {
            // The request carries the shop product id and the chosen quantity, and is sent with
            // the device's current local time.
            var shopBuy = new ShopBuyGoodsInfo(model.shopProductId, quantity);

            var buyProductFuture = NetworkMaster.Instance.ShopManager.BuyProduct(shopBuy, DateTime.Now);

            CoroutineRunner.Instance.SafeDoOnNextFrame(buyProductFuture.CoComplete(result =>
            {
                if (result.Success)
                {
                    // On success the cache is updated and this scene's ShowcaseModelRepository
                    // takes the product list from the response, so the showcase follows the
                    // server's list after the purchase.
                    result.Result.UpdateCache();

                    SingletonMonoBehaviour<Repository.ShowcaseModelRepository>.GetInstance(gameObject.scene).SetProducts(result.Result.products);

                    if (onSuccess != null)
                    {
                        onSuccess.SafeCall(onFinish);
                    }
                    else
                    {
                        onFinish.SafeCall();
                    }
                }
                else
                {
                    if (onFailure != null)
                    {
                        onFailure.SafeCall(onFinish);
                    }
                    else
                    {
                        PopUp.SafeOpenDialog("購入に失敗しました", gameObject.scene, onFinish);
                    }
                }
            }));
        }
    }
}
