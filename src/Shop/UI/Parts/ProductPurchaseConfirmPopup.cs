/*
 * Drives the purchase confirmation popup for one showcase product. Init stores the model, builds
 * the window once, fills the product and message views, and wires OK and Cancel to the caller's
 * callbacks. The message builder reports quantity changes through UpdatePurchaseCount, which keeps
 * currentQuantity and refreshes the OK button. A user status cache overwrite only sets a flag and
 * LateUpdate does the refresh, so several overwrites in one frame cost one update. The cache
 * subscription is added in Init and removed in OnDestroy.
 */
using System;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// 商品購入確認ポップアップ。
    /// </summary>
    public class ProductPurchaseConfirmPopup : MonoBehaviour
    {
        /// <summary>ウィンドウを生成する先。</summary>
        [SerializeField] private RectTransform windowRectTransform;
        /// <summary>商品表示ビルダ。</summary>
        [SerializeField] private ShowcaseProductBuilder productBuilder;
        /// <summary>メッセージビルダ。</summary>
        [SerializeField] private ProductPurchaseConfirmMessageBuilder messageBuilder;
        /// <summary>キャンセルボタン。</summary>
        [SerializeField] private ButtonEventTrigger cancel;
        /// <summary>OKボタン。</summary>
        [SerializeField] private ButtonEventTrigger ok;
        /// <summary>
        /// UpdateButtonState swaps these sprites onto okButtonImage: the plain OK sprite, or the
        /// gem-purchase sprite when gems are short.
        /// </summary>
        [SerializeField] private Image okButtonImage;
        [SerializeField] private Sprite okButtonSprite;
        [SerializeField] private Sprite buyGemSprite;
        [SerializeField] private Sprite buyGoldSprite;
        /// <summary>ベースウィンドウ。</summary>
        private Window baseWindow;
        /// <summary>
        /// Product on display. Init sets it, and the button handlers and UpdateButtonState read it,
        /// so Init must run before any of them.
        /// </summary>
        private ShowcaseProductModel model;
        /// <summary>
        /// Guards against subscribing to OnOverwrite twice.
        /// </summary>
        private bool isEventHandlerAdded = false;
        /// <summary>
        /// Set by the cache event and consumed in LateUpdate.
        /// </summary>
        private bool needUpdatePurchaseButton = false;
        /// <summary>現在の購入数。</summary>
        private int currentQuantity = 1;
        public void Init(ShowcaseProductModel model, Action<ShowcaseProductModel, int> onOK, Action onCancel, Action<ShowcaseProductModel> onBuyResource)
        {
            this.model = model;
            // The quantity restarts at 1 on each Init, even when the popup is reused.
            this.currentQuantity = 1;

            InitWindow();
            productBuilder.Build(model);
            messageBuilder.Build(model, UpdatePurchaseCount);
            InitButtons(onOK, onCancel, onBuyResource);

            AddEventHandler();
        }
        private void InitWindow()
        {
            // The window is created only once, so a later Init with another model keeps the first
            // title.
            if (baseWindow != null)
            {
                return;
            }

            // Product types outside the switch keep an empty title.
            string title = string.Empty;

            switch (model.treasure.productType)
            {
                case ShopProductType.Item:
                case ShopProductType.Gem:
                case ShopProductType.Gold:
                case ShopProductType.Set:
                    title = "{0}購入確認".Fmt(model.treasure.TreasureType.Name());
                    break;
                case ShopProductType.ExtendMaxOwnedCardsLimit:
                    title = "枠拡張確認";
                    break;
            }

            baseWindow = WindowInstantiater.CreateWindow(windowRectTransform, title);
            baseWindow.ShowBottomBar(true);
        }

        private void InitButtons(Action<ShowcaseProductModel, int> onOK, Action onCancel, Action<ShowcaseProductModel> onBuyResource)
        {
            // Listeners are cleared before adding, so a repeated Init does not stack handlers.
            ok.onClick.RemoveAllListeners();
            ok.onClick.AddListener(() =>
            {
                // The handler removes itself on the first click, so OK fires once per Init and a
                // double tap cannot confirm twice.
                ok.onClick.RemoveAllListeners();
                // A quantity of 0, or one the user cannot afford, sends the user to buy resources
                // instead of confirming. For example, quantity 3 with CanBuy(3) false calls
                // onBuyResource(model).
                bool isEnough = currentQuantity > 0 && model.CanBuy(currentQuantity);

                if (isEnough)
                {
                    onOK(model, currentQuantity);
                }
                else
                {
                    onBuyResource(model);
                }
            });

            cancel.onClick.RemoveAllListeners();
            cancel.onClick.AddListener(() =>
            {
                // Cancel is one-shot in the same way as OK.
                cancel.onClick.RemoveAllListeners();
                onCancel();
            });

            // Button state is computed for the starting quantity of 1.
            UpdateButtonState(this.currentQuantity);
        }

        public void AddEventHandler()
        {
            if (this.isEventHandlerAdded)
            {
                return;
            }
            this.isEventHandlerAdded = true;

            var cache = UserStatusCache.Instance;
            cache.OnOverwrite += this.OnOverwriteUserStatusCache;
        }
        public void RemoveEventHandler()
        {
            if (!this.isEventHandlerAdded)
            {
                return;
            }
            this.isEventHandlerAdded = false;

            var cache = UserStatusCache.Instance;
            // A null cache instance is tolerated because this also runs from OnDestroy.
            if (cache != null)
            {
                cache.OnOverwrite -= this.OnOverwriteUserStatusCache;
            }
        }

        private void OnOverwriteUserStatusCache()
        {
            this.needUpdatePurchaseButton = true;
        }

        private void LateUpdate()
        {
            // The deferred refresh uses whatever quantity is current at the end of this frame.
            if (this.needUpdatePurchaseButton)
            {
                this.needUpdatePurchaseButton = false;
                this.UpdateButtonState(this.currentQuantity);
            }
        }

        /// <summary>
        /// Called by the message builder when the count changes; prevCount is not used.
        /// </summary>
        private void UpdatePurchaseCount(int prevCount, int newCount)
        {
            this.currentQuantity = newCount;
            this.UpdateButtonState(newCount);
        }
        /// <summary>
        /// 購入状態に応じてボタンを更新する。
        /// </summary>
        private void UpdateButtonState(int count)
        {
            // 最大正味量を超えたので買えない
            if (model.IsMaxStockOverflow(count))
            {
                // Over the maximum stock, OK is disabled and shows the normal sprite, whatever the
                // price or funds.
                ok.SetDisabledState();
                okButtonImage.sprite = okButtonSprite;
                return;
            }

            ok.SetEnabledState();

            // The funds check is skipped for real-money prices.
            if (model.price.isRealMoney)
            {
                okButtonImage.sprite = okButtonSprite;
                return;
            }

            // Affordable gives the normal sprite. Short on gems keeps the button enabled with the
            // gem-purchase sprite, so a click leads to onBuyResource. Short on any other price
            // type disables it.
            if (count > 0 && model.CanBuy(count))
            {
                okButtonImage.sprite = okButtonSprite;
            }
            else if (model.price.treasureType == TreasureEnum.Gem)
            {
                okButtonImage.sprite = buyGemSprite;
            }
            else
            {
                ok.SetDisabledState();
            }
        }

        private void OnDestroy()
        {
            this.RemoveEventHandler();
        }
    }
}
