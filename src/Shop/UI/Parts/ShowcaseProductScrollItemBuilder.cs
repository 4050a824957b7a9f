/*
 * Fills one showcase list row. Init looks the product id up in this scene's
 * ShowcaseModelRepository, and build draws the product and wires the buy button. A click opens the
 * purchase confirmation through this scene's ShopPurchasePopupController, unless the product is
 * disabled.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    /// <summary>
    /// ショーケース商品一覧のスクロールアイテムビルダ。
    /// </summary>
    public class ShowcaseProductScrollItemBuilder : ScrollItemBuilder<ShowcaseProductScrollItem>
    {
        /// <summary>商品表示ビルダ。</summary>
        [SerializeField] private ShowcaseProductBuilder productBuilder;
        /// <summary>購入ボタン。</summary>
        [SerializeField] private Button buy;
        private Repository.ShowcaseProductModel model;
        protected override void Init(long id)
        {
            var model = SingletonMonoBehaviour<Repository.ShowcaseModelRepository>.GetInstance(gameObject.scene).GetByProductId(id);

            // An id missing from the repository is logged and the row is left unbuilt.
            if (model.IsEmpty)
            {
                Debug.LogError("cannot open shopProduct {0}. call Init after update cache.".Fmt(id));
                return;
            }

            build(model.Get());
        }

        protected void build(Repository.ShowcaseProductModel model)
        {
            this.model = model;

            this.productBuilder.Build(model);

            // 購入ボタン
            buy.onClick.RemoveAllListeners();
            // Listeners are cleared first, so building the row again does not stack click
            // handlers.
            buy.onClick.AddListener(buyClick);
        }

        protected void buyClick()
        {
            // Disabled products show a try-later dialog instead of the confirmation.
            if (!model.isEnable)
            {
                CommonDialog.OpenDialogL("この商品は現在ご購入いただけません。\nしばらくお待ちください", gameObject.scene, null);
                return;
            }

            ShopPurchasePopupController.GetInstance(gameObject.scene).OpenConfirmation(model);
        }
        /// <summary>
        /// Nothing needs undoing when the row is hidden.
        /// </summary>
        protected override void Hide()
        {
        }
    }
}
