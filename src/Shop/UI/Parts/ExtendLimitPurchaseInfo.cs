/*
 * Fills the purchase-confirmation panel for a product that raises the owned-card limit, and hides
 * the panel for every other product type. For that product it decorates a half-gray plate and
 * reads the owned-card count and the current cap from their caches. It then shows the count
 * against the cap before and after purchase.
 */
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts
{
    public class ExtendLimitPurchaseInfo : MonoBehaviour
    {
        [SerializeField] private RectTransform marblePlateTransform;
        [SerializeField] private Text purchaseLabel;
        [SerializeField] private Text limitExtendBefore;
        [SerializeField] private Text limitExtendAfter;

        public void Setup(ShowcaseProductModel model)
        {
            // Only ExtendMaxOwnedCardsLimit activates the panel; every other type deactivates it.
            switch (model.treasure.productType)
            {
                case ShopProductType.ExtendMaxOwnedCardsLimit:
                    gameObject.SetActive(true);
                    SetupExtendOwnedCardsLimit(model);
                    break;
                // 他はありえないらしい
                default:
                    gameObject.SetActive(false);
                    break;
            }
        }

        private void SetupExtendOwnedCardsLimit(ShowcaseProductModel model)
        {
            // Builds a half-gray plate with SmallGrass corners at the top-left and bottom-right,
            // and hides the other two corners.
            var plate = MarblePlateInstantiater.CreatePlate(marblePlateTransform).SetHalfGrayColor();
            CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
                .SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
                .HideDecoration(CornerDecoration.Corner.TopRight)
                .HideDecoration(CornerDecoration.Corner.BottomLeft)
                .SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
                .SetHalfGrayColor();

            purchaseLabel.text = "武将所持枠";
            var ownedCardsList = OwnedCardsCache.Instance.SafeGetAll();
            var userInfo = UserInfoCache.Instance.SafeGet();
            // If either cache is empty, a warning is logged and the before/after texts keep
            // whatever they showed earlier.
            if (ownedCardsList.IsEmpty || userInfo.IsEmpty)
            {
                Debug.LogWarning("OwnedCardCache or UserInfo Cache is empty");
                return;
            }
            var numOwnedCards = ownedCardsList.Value.Count;
            var maxOwnedCards = userInfo.Value.userInfo.maxOwnedCard;
            // 1000超えてしまう場合は1000を最大とする
            var extendedMaxOwnedCards = Mathf.Min(maxOwnedCards + 20, 1000);

            limitExtendBefore.text = "{0}/{1}".Fmt(numOwnedCards, maxOwnedCards);
            // With 950 cards and a cap of 990, the texts become "950/990" and "950/1000", and the
            // new cap takes the attention color. With a cap of 1000 the cap does not change, so
            // the normal color is used.
            limitExtendAfter.text = "{0}/<color={2}>{1}</color>".Fmt(numOwnedCards, extendedMaxOwnedCards, maxOwnedCards != extendedMaxOwnedCards ? ShopMessages.AttentionColorCode : ShopMessages.NormalColorCode);
        }
    }
}
