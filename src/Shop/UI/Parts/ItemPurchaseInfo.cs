/*
 * Fills the purchase-confirmation panel for item products and hides it for every other product
 * type. For items it sets up a count selector bounded by the model's purchasable count. Each
 * selector change rewrites the selected-count text and forwards the old and new counts to the
 * callback supplied by the confirm dialog. It also shows how many of the item the user already
 * owns.
 */
using System;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class ItemPurchaseInfo : MonoBehaviour
    {
        [SerializeField] private RectTransform marblePlateTransform;
        [SerializeField] private Text purchaseLabel;
        [SerializeField] private Text ownedCountText;
        [SerializeField] private CountSelector countSelector;
        [SerializeField] private Text selectedCountText;
        /// <summary>
        /// Stored so that UpdatePurchaseQuantity can forward each (current, next) pair to the
        /// caller's callback.
        /// </summary>
        private Action<int, int> onCountChanged;

        public void Setup(ShowcaseProductModel model, Action<int, int> onCountChanged)
        {
            switch (model.treasure.productType)
            {
                case ShopProductType.Item:
                    gameObject.SetActive(true);
                    SetupItem(model, onCountChanged);
                    break;
                // 他はありえないらしい
                default:
                    gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Runs on each selector change: it shows the new count in the attention color, then
        /// forwards both counts if a callback is stored.
        /// </summary>
        private void UpdatePurchaseQuantity(int current, int next)
        {
            selectedCountText.text = "<color={0}>{1:#,0}</color>個".Fmt(
                ShopMessages.AttentionColorCode,
                next);

            onCountChanged?.SafeCall(current, next);
        }

        private void SetupItem(ShowcaseProductModel model, Action<int, int> onCountChanged)
        {
            var plate = MarblePlateInstantiater.CreatePlate(marblePlateTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();

            this.onCountChanged = onCountChanged;
            // With PurchasableCount 5 the selector gets (1, 5, 1). With PurchasableCount 0 it gets
            // (1, 1, 0), because the upper value never drops below 1 and the last value falls to
            // 0.
            var minCount = Mathf.Min(model.PurchasableCount, 1);
            countSelector.Init(1, Mathf.Max(1, model.PurchasableCount), minCount);
            // From here on, each selector change reaches UpdatePurchaseQuantity.
            countSelector.onCountChanged += UpdatePurchaseQuantity;

            var treasureType = model.treasure.TreasureType;
            purchaseLabel.text = "購入する{0}".Fmt(treasureType.Name());
            // The initial text shows the product's treasure quantity, not the selector's count.
            selectedCountText.text = "<color={0}>{1:#,0}</color>個".Fmt(
                ShopMessages.AttentionColorCode,
                model.treasure.quantity);

            // treasures[0] is read only for Item products, so such a product needs at least one
            // treasure entry. With no cached entry, the owned count shows as 0.
            var ownedItemInfo = model.treasure.productType != ShopProductType.Item ?
                Option<OwnedItemInfo>.None() :
                OwnedItemsCache.Instance.SafeGetById(model.treasure.treasures[0].itemDetail.itemType);

            ownedCountText.text = "{0:#,0}個".Fmt(ownedItemInfo.Map(item => item.quantity).GetOrElse(0));
        }
    }
}
