/*
 * Fills the purchase-confirmation panel for gem and gold products and hides it for every other
 * product type. It decorates a plate, labels the treasure type and shows only the matching
 * currency icons. It then shows the purchased quantity next to the amount the user owns, read from
 * UserStatusCache.
 */
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class GameResourcePurchaseInfo : MonoBehaviour
    {
        [SerializeField] private RectTransform marblePlateTransform;
        [SerializeField] private Text purchaseLabel;
        [SerializeField] private Text ownedQuantity;
        [SerializeField] private Text purchaseQuantity;
        [SerializeField] private List<Image> purchaseTypeGemIcons;
        [SerializeField] private List<Image> purchaseTypeGoldIcons;

        public void Setup(ShowcaseProductModel model)
        {
            // Gem and Gold products share this layout; every other type hides the panel.
            switch (model.treasure.productType)
            {
                case ShopProductType.Gem:
                case ShopProductType.Gold:
                    gameObject.SetActive(true);
                    SetupInternal(model);
                    break;
                default:
                    gameObject.SetActive(false);
                    break;
            }
        }

        private void SetupInternal(ShowcaseProductModel model)
        {
            // This treasure type drives the label, which icon set is enabled and which owned
            // amount is read.
            var treasureType = model.treasure.TreasureType;

            var plate = MarblePlateInstantiater.CreatePlate(marblePlateTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();

            purchaseLabel.text = "購入する{0}".Fmt(treasureType.Name());
            // Each icon list is enabled only for its own currency, so a treasure type that is
            // neither gem nor gold leaves both sets hidden.
            purchaseTypeGemIcons.ForEach(icon => icon.enabled = treasureType == TreasureEnum.Gem);
            purchaseTypeGoldIcons.ForEach(icon => icon.enabled = treasureType == TreasureEnum.Gold);
            // The "#,0" format groups thousands, so 12500 shows as "12,500" and 0 shows as "0".
            purchaseQuantity.text = "{0:#,0}".Fmt(model.treasure.quantity);
            // The owned amount is read once at setup and is not refreshed here afterward.
            var userTreasure = UserStatusCache.Instance.GetTreausreByEnum(treasureType);
            ownedQuantity.text = "{0:#,0}".Fmt(userTreasure);
        }
    }
}
