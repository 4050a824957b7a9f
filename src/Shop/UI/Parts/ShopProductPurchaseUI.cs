/*
 * Hosts the product purchase confirmation canvas that opens from the shop. OpenProductConfirmPopup
 * picks a wide or default prefab by category and calls Init, which wires
 * ProductPurchaseConfirmPopup to three handlers while the canvas is transparent and then shows it.
 * Confirming buys through ShopPurchasePopupController, and the currency button opens a gem or gold
 * purchase flow and runs Init again on return. Back, cancel and modal-background taps all just
 * hide this canvas.
 */
using System;
using Belretec.Common;
using UnityEngine;
using Belretec.Common.UI;
using Belretec.Shop.Repository;
using Belretec.Network;
using Belretec.Common.Cache;
using Elrezo;
using Belretec.Common.Enum;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common.UI.UserStatus;
using Belretec.Common.UI.UICanvas;
using Belretec.Network.API.Models;
using Belretec.Constants;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// 商品購入時に開くUIクラス
    /// </summary>
    public class ShopProductPurchaseUI : Belretec.Common.UI.AnimationUICanvasBehaviour, IBackButtonOwner, IHomeButtonOwner
    {
        private const string PrefabDefault = "Prefabs/Shop/Canvas/ShopProductPurchaseUI";
        private const string PrefabWide = "Prefabs/Shop/Canvas/ShopProductPurchaseUIWide";

        [SerializeField]
        private ProductPurchaseConfirmPopup productConfirm;

        /// <summary>
        /// 商品購入する時に開く画面
        /// </summary>
        public static void OpenProductConfirmPopup(ShowcaseProductModel model, UnityEngine.SceneManagement.Scene scene)
        {
            // Recommend products use the wide prefab; every other category uses the default one.
            var path = model.categoryId == ShopShowCaseType.Recommend ? PrefabWide : PrefabDefault;
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByFullPath<ShopProductPurchaseUI>(path);

            canvas.Init(model);
        }

        /// <summary>
        /// 初期化
        /// </summary>
		public void Init(ShowcaseProductModel model)
		{
			// Alpha is held at 0 while productConfirm is filled and set back to 1 before Show;
			// GetOrAddComponent reuses the same group when Init runs again after a resource
			// purchase.
			var canvasGroup = HideByCanvasGroup(gameObject);
            productConfirm.Init(
                model,
                OnProductOK,
                OnProductCancel,
                OnBuyResource
            );

            ShowCanvasGroup(canvasGroup);
            Show();
		}

        /// <summary>
		/// キャンバスグループで消す
		/// </summary>
		private CanvasGroup HideByCanvasGroup(GameObject hideRoot)
        {
            var canvasGroup = hideRoot.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            return canvasGroup;
        }

        /// <summary>
        /// キャンバスグループで表示する
        /// </summary>
        private void ShowCanvasGroup(CanvasGroup canvasGroup)
        {
            if(canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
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

        public override void OnModalClickWhenOpening()
        {
            WindowClose();
        }

        /// <summary>
        /// Window 閉じる
        /// </summary>
        public void WindowClose()
        {
            Hide();
        }

        /// <summary>
        /// 戻る
        /// </summary>
        public void ClickBackButton()
        {
            WindowClose();
        }

        /// <summary>
        /// ホーム
        /// </summary>
        public void ClickHomeButton()
        {
            var scene = OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.CurrentScene;
            // In the Island scene only the stacked canvases are closed; from any other scene the
            // Home scene is pushed behind a loading screen.
            if (scene.scenePath == ScenePath.Island)
            {
                SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene).CloseAllCanvases();
            }
            else
            {
                OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.PushScene(ScenePath.Home, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true));
            }
        }

        /// <summary>
        /// 商品購入確認がOK
        /// </summary>
        private void OnProductOK(ShowcaseProductModel model, int howMany)
        {
            // ネットワーク周りの仕様が変更されたので直接の呼び出しに切り替え
            CallPaymentAPI(model, howMany);
        }

        /// <summary>
        /// 商品購入確認でキャンセル
        /// </summary>
        private void OnProductCancel()
        {
            // 元の画面に戻る
            WindowClose();
        }

        /// <summary>
        /// 資源支払いボタンがクリックされ、支払い画面を開く
        /// </summary>
        private void OnBuyResource(ShowcaseProductModel model)
        {
            BasePlusButton plusButton = null;
            // A gem price opens the gem flow with the required amount; any other currency opens
            // the gold flow.
            if (model.price.treasureType == TreasureEnum.Gem)
            {
                plusButton = new GemPlusButton(model.price.quantity);
            }
            else
            {
                plusButton = new GoldPlusButton();
            }
            // When the purchase flow finishes, Init runs again so the confirmation is rebuilt for
            // the same product.
            plusButton.Action(gameObject.scene, () =>
            {
                // 開き直す
                Init(model);
            });
        }

        /// <summary>
        /// 商品購入API
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="quantity">Quantity.</param>
        private void CallPaymentAPI(ShowcaseProductModel model, int quantity)
        {
            // 確認画面は閉じさせるため、Failedは渡さない
            SingletonMonoBehaviour<ShopPurchasePopupController>.GetInstance(gameObject.scene).Buy(model, quantity, () => this.WindowClose(),
                callback =>
                {
                    // On success, the billing sound plays first and the controller's callback runs
                    // after it; the third argument passed to Buy closes this canvas.
                    Common.Sounds.CriWare.ISoundPlayableExtension.Play(SoundConst.BillingSEPath);
                    callback.SafeCall();
                },
                null);
        }
    }
}
