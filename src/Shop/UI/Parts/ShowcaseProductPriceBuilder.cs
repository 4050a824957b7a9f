/*
 * Writes a product's price into the price label and picks which currency icon to show and how far
 * the label sits from the right edge, according to the product's API type. The cost shown is the
 * unit price quantity multiplied by the given quantity, wrapped in a color tag. The color defaults
 * to the normal text color. An API type other than the three handled cases leaves the label and
 * icons as they were.
 */
using Belretec.Common.Enum;
using Belretec.Constants;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts {
    public class ShowcaseProductPriceBuilder : MonoBehaviour {

        /// <summary>
        /// Right offsets for the label's offsetMax.x: the gem margin is wider to leave room for a
        /// currency icon, and the real-money margin is narrower because no icon is shown.
        /// </summary>
        private const float RightMarginOfGemItem = -70;
        private const float RightMarginOfRealMoneyItem = -20;
        [SerializeField] private Text productPrice;
        [SerializeField] private Image gemIcon;
        [SerializeField] private Image goldIcon;
        [SerializeField] private Image IsPaid;

        /// <summary>
        /// A null or empty priceColorCode falls back to ShopMessages.NormalColorCode before it is
        /// placed in the color tag.
        /// </summary>
        public void Build(ShowcaseProductModel model, int quantity, string priceColorCode="") {
            if (priceColorCode.IsNullOrEmpty()) {
                priceColorCode = ShopMessages.NormalColorCode;
            }
            switch(model.apiType) {
                case ShopProductAPIType.RealMoney:
                    gemIcon.enabled = false;
                    goldIcon.enabled = false;
                    productPrice.rectTransform.offsetMax = new Vector2(RightMarginOfRealMoneyItem, productPrice.rectTransform.offsetMax.y);
                    // Example: a price quantity of 400 with quantity 3 gives 1200, which the #,0
                    // format prints as 1,200 followed by the yen sign.
                    productPrice.text = ShopMessages.RealMoneyProductCostFormat.Fmt(priceColorCode, model.price.quantity * quantity);
                    IsPaid.enabled = model.price.isPaidGem;
                    break;
                case ShopProductAPIType.GameResource:
                    gemIcon.enabled = model.price.treasureType == TreasureEnum.Gem;
                    goldIcon.enabled = model.price.treasureType == TreasureEnum.Gold;
                    productPrice.rectTransform.offsetMax = new Vector2(RightMarginOfGemItem, productPrice.rectTransform.offsetMax.y);
                    productPrice.text = ShopMessages.GemProductCostFormat.Fmt(priceColorCode, model.price.quantity * quantity);
                    IsPaid.enabled = model.price.isPaidGem;
                    break;
                // The gem icon is shown whatever price.treasureType holds, unlike the GameResource
                // case.
                case ShopProductAPIType.ExtendOwnedCardsMax:
                    gemIcon.enabled = true;
                    goldIcon.enabled = false;
                    productPrice.rectTransform.offsetMax = new Vector2(RightMarginOfGemItem, productPrice.rectTransform.offsetMax.y);
                    productPrice.text = ShopMessages.GemProductCostFormat.Fmt(priceColorCode, model.price.quantity * quantity);
                    IsPaid.enabled = model.price.isPaidGem;
                    break;
            }
        }
    }
}
