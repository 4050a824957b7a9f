/*
 * Shows the quantity picker and owned gem counts for set products only, and hides itself for every
 * other product type. SetupItem builds the decorated plate, sizes the CountSelector from the
 * product's purchasable count and subscribes UpdatePurchaseQuantity to it. Each selection change
 * rewrites the count label and forwards both counts to the callback given to Setup.
 */
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class SetitemPurchaseInfo : MonoBehaviour
    {
        [SerializeField] private RectTransform marblePlateTransform;
        [SerializeField] private Text ownedPaidGem;
        [SerializeField] private Text ownedFreeGem;
        [SerializeField] private Text purchaseLabel;
        [SerializeField] private CountSelector countSelector;
        [SerializeField] private Text selectedCountText;

        /// <summary>
        /// Callback from Setup, invoked with the old and new counts on each selector change.
        /// </summary>
        private System.Action<int, int> onCountChanged;

        /// <summary>
        /// セット商品の場合のみ表示し、準備する。
        ///
        /// @param model 購入商品モデル
        /// </summary>
        public void Setup(ShowcaseProductModel model, System.Action<int, int> onCountChanged)
        {
            switch (model.treasure.productType)
            {
                case ShopProductType.Set:
                    gameObject.SetActive(true);
                    this.SetupItem(model, onCountChanged);
                    break;
                default:
                    // Non-set products hide the panel and skip setup, so onCountChanged stays
                    // unset.
                    gameObject.SetActive(false);
                    return;
            }
        }

        public void UpdatePurchaseQuantity(int currentCount, int newCount)
        {
            // Shows the new count highlighted, with thousands separators.
            selectedCountText.text = "<color={0}>{1:#,0}</color>個".Fmt(ShopMessages.AttentionColorCode, newCount);
            onCountChanged.SafeCall(currentCount, newCount);
        }

        private void SetupItem(ShowcaseProductModel model, System.Action<int, int> onCountChanged)
        {
            var marblePlate = MarblePlateInstantiater.CreatePlate(marblePlateTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(marblePlate.CornerDecorationParent)
                                        .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                                        .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                                        .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                                        .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                                        .SetHalfGrayColor();

            this.onCountChanged = onCountChanged;

            // The selector range runs from 1 to PurchasableCount, and is never narrower than 1 to
            // 1; for example, PurchasableCount 5 gives range 1 to 5 starting at 1.
            int initCount = Mathf.Min(model.PurchasableCount, 1);
            countSelector.Init(1, Mathf.Max(1, model.PurchasableCount), initCount);
            countSelector.onCountChanged += this.UpdatePurchaseQuantity;

            var treasureType = model.treasure.TreasureType;

            purchaseLabel.text = "購入する{0}".Fmt(treasureType.Name());
            // The label first shows the product's own treasure quantity, not the selector value.
            selectedCountText.text = "<color={0}>{1:#,0}</color>個".Fmt(ShopMessages.AttentionColorCode, model.treasure.quantity);

            // With no cached user status, both gem counts show 0.
            var userTreasure = UserStatusCache.Instance.SafeGet().Map(us => us.userStatusInfo.userTreasureInfo);

            ownedPaidGem.text = userTreasure.Map(ut => ut.paidGem).GetOrElse(0).ToString();
            ownedFreeGem.text = userTreasure.Map(ut => ut.freeGem).GetOrElse(0).ToString();
        }
    }
}
