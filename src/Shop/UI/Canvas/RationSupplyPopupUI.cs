/*
 * Shows a modal popup that offers one ration-restoring shop product and either buys it or hands
 * the choice back to a caller. Open pushes the prefab onto the scene's CanvasStack, and Init
 * stores the cost filter and the callbacks before starting InitAsync. InitAsync refreshes shop
 * products, user status and owned items one after another, waits for the showcase repository,
 * builds the window and picks the product, and only then calls Show. SetUpWithProduct fills the
 * text, cost, gauge and buttons. It runs again after a gem purchase and whenever Update sees that
 * the ration display needs refreshing. Closing paths go through ClosePopup, which runs its
 * callback from Hide.
 */
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Cache;
using Belretec.Network;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.UI.UICanvas;
using Elrezo;
using System.Collections.Generic;
using Belretec.Common.UI;
using Belretec.Shop.Repository;
using Belretec.Constants;
using Belretec.Common.UI.Input;

namespace Belretec.Shop.UI.Canvas
{
    /// <summary>
    /// 食料補給できる時に開くポップアップ
    /// </summary>
    public class RationSupplyPopupUI : Belretec.Common.UI.AnimationUICanvasBehaviour
    {
        protected const string PrefabDir = "Prefabs/Shop/Canvas/RationSupplyPopupUI";

        // タイトル
        private static readonly string Title = "食料補給";

        /// <summary>
        /// Placeholder {0} receives the highlight colour's hex value and {1} the ration quantity;
        /// the "#,#" format adds group separators, so 1500 is shown as 1,500.
        /// </summary>
        private static readonly string RationEffectText = "食料を<color={0}>{1:#,#}</color>補給します";

        [SerializeField]
        private RectTransform windowTransform; // Windowの親

        [SerializeField]
        private RectTransform mainPaperTransform;  //メイン画面の紙面

        /// <summary>
        /// はいボタン
        /// </summary>
        [SerializeField]
        private ButtonEventTrigger okButton;

		/// <summary>
		/// 宝石購入を促すボタン
		/// </summary>
        [SerializeField]
        private ButtonEventTrigger buyGemButton;

        /// <summary>
        /// いいえボタン
        /// </summary>
        [SerializeField]
        private ButtonEventTrigger cancelButton;

        /// <summary>
        /// まだ食料が必要な場合に表示するメッセージ
        /// </summary>
        [SerializeField]
        private GameObject bottomMessageExpectedRation;

        /// <summary>
        /// 食料がいっぱいの場合に表示するメッセージ
        /// </summary>
        [SerializeField]
        private GameObject bottomMessageAlreadFull;

        /// <summary>
        /// 食料回復量
        /// </summary>
        [SerializeField]
        private Text rationEffectText;

		/// <summary>
		/// 回復価格
		/// </summary>
        [SerializeField]
		private Belretec.Shop.UI.Parts.RationSupplyCostBuilder recoveryCost;

        /// <summary>
        /// ゲージ
        /// </summary>
        [SerializeField]
        private Belretec.Shop.UI.Parts.RationSupplyGauge recoveryGauge;

        /// <summary>
        /// この画面を開いたときに使用するお金の種類
        /// </summary>
        protected RationSupplyCost costType;

        /// <summary>
        /// この画面が閉じるときのレスポンス
        /// </summary>
        protected System.Action closeAction;

        /// <summary>
        /// はいの時にしたい機能
        /// </summary>
        protected System.Action<ShowcaseProductModel> okAction;

        /// <summary>
        /// いいえの時にしたい機能
        /// </summary>
        protected System.Action cancelAction;

        /// <summary>
        /// 使用する商品
        /// </summary>
        protected ShowcaseProductModel useProduct;

        /// <summary>
        /// 食料補給する時に開く画面
        /// </summary>
        public static RationSupplyPopupUI Open(UnityEngine.SceneManagement.Scene scene, RationSupplyCost cost = RationSupplyCost.Any, System.Action onClose = null)
        {
            // This overload passes only onClose, so OK runs the normal purchase in Ok, and both
            // the purchase and the cancel path end in onClose.
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByFullPath<RationSupplyPopupUI>(PrefabDir);

            canvas.Init(cost, null, null, onClose);
            return canvas;
        }

		/// <summary>
        /// 食料補給する時に開く画面
        /// OKボタン、キャンセルボタンのそれぞれに対してコールバック受け取れます
		/// </summary>
		public static RationSupplyPopupUI Open(UnityEngine.SceneManagement.Scene scene, RationSupplyCost cost, System.Action<ShowcaseProductModel> onOK, System.Action onCancel)
		{
			// This overload passes no onClose: OK closes the popup and gives the product to onOK
			// without calling the purchase controller, and cancel runs onCancel.
			var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
				.OpenCanvasByFullPath<RationSupplyPopupUI>(PrefabDir);

			canvas.Init(cost, onOK, onCancel, null);
			return canvas;
		}

        /// <summary>
        /// Opena 開いた時にする処理
        /// </summary>
		protected void Init(RationSupplyCost cost, System.Action<ShowcaseProductModel> onOK, System.Action onCancel, System.Action onClose)
        {
            costType = cost;

            okAction = onOK;
            cancelAction = onCancel;
            closeAction = onClose;

            // InitAsync runs as a coroutine, so Init returns before the popup is filled or shown;
            // the callbacks are stored first because Ok and Cancel read them later.
            CoroutineRunner.Instance.SafeStartCoroutine(InitAsync());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private IEnumerator InitAsync()
        {
            // The three requests run one after another inside WrappedSequentialCR, and this
            // coroutine resumes once they have all finished.
            var showcase = SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene);
            // ユーザーステータスと所有アイテム、食料補給情報が最新になっているか確認する
            yield return StartCoroutine(NetworkMaster.Instance.MultiManager.WrappedSequentialCR(
                showcase.UpdateShopProductsRequest(),
                BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.UpdateCacheRequest(),
                BaseCache<OwnedItemsCache, Belretec.Network.API.Models.Responses.OwnedItemsResponseInfo>.Instance.UpdateCacheRequest()
                )			
            );

            // Polls once per frame until the repository reports that its product data is ready.
            while(!showcase.IsPrepared)
            {
                yield return null;
            }

            // Windowの生成
            var window = WindowInstantiater.CreateWindow(windowTransform, Title); // ユーザステータスは勝手に更新されます
            window.ShowBottomBar(true);
            var paper = PaperWindowInstantiater.CreateWindow(mainPaperTransform);
            // Moves the paper to the first place among its siblings so it is drawn behind them.
            paper.SetAsFirstSibling();

            // Can be null if no ration product fits costType; SetUpWithProduct reads
            // model.treasure and model.price, so it is skipped and only cancel is offered.
            useProduct = GetRationRecoveryProductModel();

            if (useProduct != null)
            {
                SetUpWithProduct(useProduct);
            }
            else
            {
                // With no product, only the cancel path remains: the listener is reset before it
                // is added, and both purchase buttons are hidden.
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(Cancel);
                okButton.gameObject.SetActive(false);
                buyGemButton.gameObject.SetActive(false);
            }

            // Both branches reach Show only after the data and the window are ready.
            Show();
        }

        /// <summary>
        /// 商品モデルを元に設定する
        /// </summary>
        private void SetUpWithProduct(ShowcaseProductModel model)
        {
            // Current ration comes from the user status cache and is compared with a fixed cap of
            // 10000; for example, 10000 or more counts as full.
            var nowRation = BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.GetTreausreByEnum(TreasureEnum.Ration);
            int maxRation = 10000;
			var isFull = nowRation >= maxRation;

			// Exactly one of the two bottom messages is active at a time.
			bottomMessageExpectedRation.SetActive(!isFull);
			bottomMessageAlreadFull.SetActive(isFull);

            rationEffectText.text = RationEffectText.Fmt(TextColorConst.ColorDictinoary[TextColorEnum.HighlightingWhiteBack].Hexadecimal, model.treasure.quantity);
			// The cost display and the gauge are both initialised from the chosen product.
			recoveryCost.Init(model.price);

			recoveryGauge.Init(model.treasure);

			InitButton(model, isFull);
        }

        /// <summary>
        /// 使用する商品を取得する
        /// 基本は期待している支払い方法の中で安いものを取るが、
        /// 未所持でも欲しいなら足りないものを投げる
        /// </summary>
        public ShowcaseProductModel GetRationRecoveryProductModel()
        {
            var showcase = SingletonMonoBehaviour<ShowcaseModelRepository>.GetInstance(gameObject.scene);
            var rationRecoveryList = showcase.GetByTreasureType(TreasureEnum.Ration);

            ShowcaseProductModel outValue = null;
            // Walks the list in repository order. With costType Any, no switch case applies, so
            // every product qualifies; Gem and Item keep only products priced in that currency.
            for (int i = 0; i < rationRecoveryList.Count; ++i)
            {
                var model = rationRecoveryList[i];

                var hasExcept = false;
                switch(costType)
                {
                    case RationSupplyCost.Gem:
                        hasExcept = model.price.treasureType != TreasureEnum.Gem;
                        break;

                    case RationSupplyCost.Item:
                        hasExcept = model.price.treasureType != TreasureEnum.Item;
                        break;
                }

                if(hasExcept)
                {
                    continue;
                }

                // The latest qualifying product is remembered, so if none is affordable the last
                // qualifying one is returned. For example, with Any and [Gem 100 unaffordable,
                // Item 1 owned], the Item product is returned; with [Gem 50, Gem 100] and neither
                // affordable, Gem 100 is returned.
                outValue = model;

                if(CanPay(outValue.price))
                {
                    return model;
                }
            }

            // Null when no product passes the cost filter.
            return outValue;
        }

        /// <summary>
        /// 支払えるかの判定
        /// </summary>
        private bool CanPay(ShopProductPriceModel costData)
        {
            switch(costData.treasureType)
            {
                case TreasureEnum.Gem:
                    // Gem prices are compared with the gem count held in the user status cache.
                    return BaseCache<UserStatusCache, Belretec.Network.API.Models.Responses.UserStatusResponseInfo>.Instance.GetTreausreByEnum(TreasureEnum.Gem) >= costData.quantity;

                case TreasureEnum.Item:
                    // Looks up the owned stack by the price's itemType; if the item is not owned,
                    // the result is false.
                    var optItem = BaseCache<OwnedItemsCache, Belretec.Network.API.Models.Responses.OwnedItemsResponseInfo>.Instance.SafeGetById(costData.itemType);

                    return optItem.Map(item =>
                        item.quantity >= costData.quantity)
                        .GetOrElse(false);
            }

            // Prices in any other currency count as not payable.
            return false;
        }

        /// <summary>
        /// ボタンの初期化
        /// </summary>
		private void InitButton(ShowcaseProductModel model, bool isFull)
        {
            // キャンセル
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(Cancel);

            //OK
            var isCanPay = CanPay(model.price);

            // Each button's listeners are cleared before a new one is added, because
            // SetUpWithProduct, and so this method, can run many times for one popup.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() =>
			{
				Ok(model);
			});

			//ジェムで支払うなら、代わりに宝石を投げてあげる
			buyGemButton.onClick.RemoveAllListeners();
			buyGemButton.onClick.AddListener(() =>
			{
				BuyGem(model.price.quantity);
			});


			// OK と GemShop切り替え
			if(isFull)
			{
				okButton.SetDisabledState();
			}
			else
			{
				okButton.SetEnabledState();
			}
			// When the rations are full, OK stays visible but disabled. When they are not full, OK
			// shows only if the price is affordable. For example, if the rations are not full and
			// the user holds 30 gems against a 50-gem price, OK is hidden.
			okButton.gameObject.SetActive(isFull ? true : isCanPay);
			// The gem button is the exact complement of OK's visibility, so it appears only when
			// OK is hidden.
			buyGemButton.gameObject.SetActive(!okButton.gameObject.activeSelf);
        }

        /// <summary>
        /// 決定時の反応
        /// </summary>
        private void Ok(ShowcaseProductModel model)
        {
            // もしオーバーライドされたOKがあるならそっち
            if (okAction != null)
            {
                // いった通りにじゃお金払ってないけど、今回の制作範囲では通過できればいいので......
                ClosePopup(() => okAction.SafeCall(model));
                return;
            }

            // Buys one unit through the purchase controller. The third argument closes this popup
            // and then runs closeAction. onSuccess runs onFinish first, then plays the billing
            // sound for gem prices or the item sound for others. onFailure opens a failure dialog
            // and passes onFinish to it.
            ShopPurchasePopupController
                .GetInstance(gameObject.scene)
                .Buy(model, 1
                    , () => ClosePopup(() => closeAction.SafeCall())
                    , onSuccess:  onFinish =>
                            {
                                onFinish.SafeCall();
                                if(model.price.treasureType == TreasureEnum.Gem)
                                {
                                    Common.Sounds.CriWare.ISoundPlayableExtension.Play(SoundConst.BillingSEPath);
                                }
                                else
                                {
                                    Common.Sounds.CriWare.ISoundPlayableExtension.Play(SoundConst.UseItemSEPath);
                                }
                        }
                    , onFailure: onFinish => PopUp.SafeOpenDialog("食料補給に失敗しました", gameObject.scene, onFinish)
                );
        }

        private void BuyGem(int price)
        {
            // Opens the gem shop with the needed gem amount; its callback runs SetUpWithProduct
            // again so the text and buttons are rebuilt.
            ShopSingleCategoryShowcaseUI.OpenCanvasForGem(gameObject.scene, price, () => SetUpWithProduct(useProduct));
        }

        /// <summary>
        /// 選択しないで抜ける
        /// </summary>
        private void Cancel()
        {
            // After Hide begins, closeAction runs before cancelAction.
            ClosePopup(() =>
            {
                closeAction.SafeCall();
                cancelAction.SafeCall();
            });
        }

        /// <summary>
        /// Tapping the modal background counts as cancel.
        /// </summary>
        public override void OnModalClickWhenOpening()
        {
            Cancel();
        }

        /// <summary>
        /// ポップアップを終了する
        /// callbackが呼ばれるタイミングは終了開始後
        /// </summary>
        private void ClosePopup(System.Action callback = null)
        {
            Hide(() => callback.SafeCall());
        }

        public override bool IsPrefab
        {
            get
            {
                return true;
            }
        }

        public override bool IsModal
        {
            get
            {
                return true;
            }
        }

        private void Update()
        {
            // Checked every frame. The null check on useProduct skips the rebuild both before
            // InitAsync has picked a product and when none was found.
            var shouldUpdate = UserStatusCache.ShouldUpdateRationDisplay();
            if (shouldUpdate && useProduct != null)
            {
                SetUpWithProduct(useProduct);
            }
        }
    }
}
