/*
 * Builds the purchase-confirmation dialog for one showcase product. Build stores the model, then
 * sets the top question, lets each purchase-info part show or hide itself by product type, shows
 * the payment label with the total for quantity 1, and sets the warnings for quantity 1. The item
 * and set-item parts receive UpdatePrice as their count callback. A count change therefore
 * rebuilds the total, re-evaluates the warnings and forwards the counts to the dialog owner.
 */
using System;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Parts;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class ProductPurchaseConfirmMessageBuilder : BuilderBase<ShowcaseProductModel>
    {
        [SerializeField] private Text topMessageText;
        [SerializeField] private Text selectedCountText;
        [SerializeField] private GameResourcePurchaseInfo resourcePurchaseInfo;
        [SerializeField] private ExtendLimitPurchaseInfo extendLimitPurchaseInfo;
        [SerializeField] private ItemPurchaseInfo itemPurchaseInfo;
        [SerializeField] private SetitemPurchaseInfo setitemPurchaseInfo;
        [SerializeField] private ProductPurchaseWarningBlinker blinker;
        [SerializeField] private Text warningText;
        [SerializeField] private Text paymentLabel;
        [SerializeField] private ShowcaseProductPriceBuilder totalPriceBuilder;
        [SerializeField] private Text okButtonOverlayText;

        private ShowcaseProductModel model;
        private Action<int, int> onUpdateQuantity;

        /// <summary>
        /// The callback is stored before Build, so later UpdatePrice calls forward to it. The
        /// one-argument Build keeps whatever callback is already stored.
        /// </summary>
        public void Build(ShowcaseProductModel model, Action<int, int> onUpdateQuantity)
        {
            this.onUpdateQuantity = onUpdateQuantity;
            Build(model);
        }

        public override void Build(ShowcaseProductModel model)
        {
            // The model is stored first because every Init step and UpdatePrice read this field.
            this.model = model;
            InitTopMessage();
            InitPurchaseInfo(model);
            InitPaymentInfo(model);
            InitWarningText();
        }

        /// <summary>
        /// Handed to the item and set-item parts as their count callback, so it can only run after
        /// Build has stored a model.
        /// </summary>
        public void UpdatePrice(int prev, int quantity)
        {
            totalPriceBuilder.Build(model, quantity, ShopMessages.AttentionColorCode);
            UpdateWarningText(quantity);
            onUpdateQuantity?.SafeCall(prev, quantity);
        }

        private void InitTopMessage()
        {
            var topMessage = string.Empty;
            // Product types not listed here leave the top message empty.
            switch (model.treasure.productType)
            {
                case ShopProductType.Gem:
                    topMessage = "本当に購入してもよろしいでしょうか？";
                    break;
                case ShopProductType.Item:
                case ShopProductType.Gold:
                case ShopProductType.Ration:
                    topMessage = "{0}を購入してもよろしいでしょうか？".Fmt(model.treasure.TreasureType.Name());
                    break;
                case ShopProductType.ExtendMaxOwnedCardsLimit:
                    topMessage = "枠を拡張しますがよろしいでしょうか？";
                    break;
                case ShopProductType.Set:
                    topMessage = "本当に購入してもよろしいでしょうか？";
                    break;
            }

            topMessageText.text = topMessage;
        }

        /// <summary>
        /// Each part checks the product type on its own, so only the matching part stays active.
        /// </summary>
        private void InitPurchaseInfo(ShowcaseProductModel model)
        {
            resourcePurchaseInfo.Setup(model);
            extendLimitPurchaseInfo.Setup(model);
            itemPurchaseInfo.Setup(model, UpdatePrice);
            setitemPurchaseInfo.Setup(model, UpdatePrice);
        }

        /// <summary>
        /// Every handled case starts the total at quantity 1, matching InitWarningText. An
        /// unhandled currency leaves the label and total unchanged and logs a warning.
        /// </summary>
        private void InitPaymentInfo(ShowcaseProductModel model)
        {
            if (model.price.isRealMoney)
            {
                paymentLabel.text = "消費金額";
                totalPriceBuilder.Build(this.model, 1, ShopMessages.AttentionColorCode);
                return;
            }

            switch (model.price.treasureType)
            {
                case TreasureEnum.Gem:
                    paymentLabel.text = "消費ジェム数";
                    totalPriceBuilder.Build(this.model, 1, ShopMessages.AttentionColorCode);
                    break;
                case TreasureEnum.Gold:
                    paymentLabel.text = "消費ゴールド数";
                    totalPriceBuilder.Build(this.model, 1, ShopMessages.AttentionColorCode);
                    break;
                case TreasureEnum.Item:
                    paymentLabel.text = "消費アイテム数";
                    totalPriceBuilder.Build(this.model, 1, ShopMessages.AttentionColorCode);
                    break;
                default:
                    Debug.LogWarning("unimplemented type");
                    break;
            }
        }

        private void InitWarningText()
        {
            UpdateWarningText(1);
        }

        /// <summary>
        /// Example: affordable, 3 not over stock, 4 over stock gives message on, warning on and the
        /// max-stock text. Unaffordable gives message off, warning on and the shortage text.
        /// </summary>
        private void UpdateWarningText(int quantity)
        {
            // 個数が1個増えただけで持ってる以上買えなくなったり、拡張限界オーバーしたら無条件に切り替わる
            var showWarningMessage = model.CanBuy(quantity) && !model.IsMaxStockOverflow(quantity);
            var showWarning = !model.CanBuy(quantity) || model.IsMaxStockOverflow(quantity + 1);
            blinker.SetShowMessage(showWarningMessage);
            blinker.SetShowWarning(showWarning);

            // The checks run in priority order: over stock at this quantity, then unaffordable,
            // then over stock at one more. If none applies, warningText keeps its previous text.
            if (model.IsMaxStockOverflow(quantity))
            {
                warningText.text = MaxStockOverMessage();
                return;
            }

            if (!model.CanBuy(quantity))
            {
                warningText.text = "※{0}が足りません".Fmt(PriceTreasureName());
                return;
            }

            if (model.IsMaxStockOverflow(quantity + 1))
            {
                warningText.text = MaxStockOverMessage();
                return;
            }
        }

        private string MaxStockOverMessage()
        {
            switch (model.treasure.productType)
            {
                case ShopProductType.ExtendMaxOwnedCardsLimit:
                    return "※これ以上枠を拡張できません";
                default:
                    return "※所持数限界に到達しているのでそれ以上買えません";
            }
        }

        private string PriceTreasureName()
        {
            if (model.price.isRealMoney)
            {
                return string.Empty;
            }

            // A paid-gem price puts the paid marker before the currency name; any other price
            // shows the name alone.
            return "{0}{1}".Fmt(model.price.isPaidGem ? "有償" : string.Empty, model.price.treasureType.Name());
        }
    }
}
