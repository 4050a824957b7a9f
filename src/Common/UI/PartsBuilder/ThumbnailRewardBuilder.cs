/*
 * Draws a reward thumbnail with an optional count. Every Build first hides all icons. It then
 * shows either one of the three inspector icons for ration, gold and gem, or, for any other type,
 * a ThumbnailTreasureBuilder created on demand. Last, it decides whether to show the quantity. The
 * grayscale flag set by ShowAsGray is read only during Build, so it takes effect on the next
 * build.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ThumbnailRewardBuilder : BuilderBase<IQuantifiableTreasureIconOwner>
    {
        /// <summary>
        /// The reference height for the font scaling in SetQuantity: at this height the quantity
        /// font is exactly DefaultQuantityFontSize.
        /// </summary>
        private const float DefaultObjectHeight = 130;
        private const float DefaultQuantityFontSize = 26;

        [SerializeField]
        private RectTransform thumbnailTreasureParent;
        [SerializeField]
        private RectTransform withNumberParent;
        [SerializeField]
        private RectTransform withoutNumberParent;
        [SerializeField]
        private  ThumbnailTreasureBuilder thumbnailTreasurePrefab;
        [SerializeField]
        private Image gemIconImage;
        [SerializeField]
        private Image goldIconImage;
        [SerializeField]
        private Image rationIconImage;
        [SerializeField]
        private GameObject quantityObject;
        [SerializeField]
        private Text quantityText;
        [SerializeField]
        private Material grayScaleMaterial;

        /// <summary>
        /// Read by ShowTreasureImage and ShowThumbnailTreasure. Changing it does not redraw
        /// anything by itself.
        /// </summary>
        private bool showAsGray;

        /// <summary>
        /// Created from thumbnailTreasurePrefab on the first build of a type other than the three
        /// currencies, then reused and toggled with SetActive.
        /// </summary>
        private ThumbnailTreasureBuilder thumbnailTreasure;

        public override void Build(IQuantifiableTreasureIconOwner reward)
        {
            Build(reward, reward.Quantity);
        }

        /// <summary>
        /// A null quantity means no count: a currency icon goes under withoutNumberParent, and the
        /// count text is hidden.
        /// </summary>
        public void Build(ITreasureIconOwner reward, int? quantity)
        {
            HideAllObjects();
            switch ( reward.TreasureType )
            {
            case (int)TreasureEnum.Ration:
                ShowTreasureImage(rationIconImage, quantity);
                break;
            case (int)TreasureEnum.Gold:
                ShowTreasureImage(goldIconImage, quantity);
                break;
            case (int)TreasureEnum.Gem:
                ShowTreasureImage(gemIconImage, quantity);
                break;
            default:
                ShowThumbnailTreasure(reward, quantity);
                break;
            }
            SetQuantity(reward, quantity);
        }

        public void ShowAsGray(bool showGray)
        {
            showAsGray = showGray;
        }

        private void ShowTreasureImage(Image image, int? quantity)
        {
            image.enabled = true;
            image.material = showAsGray? grayScaleMaterial: null;
            // Passing false keeps the icon's local position, rotation and scale, so it takes its
            // place within the new parent's layout.
            image.transform.SetParent(quantity == null? withoutNumberParent: withNumberParent, false);
        }

        private void HideAllObjects()
        {
            gemIconImage.enabled = false;
            goldIconImage.enabled = false;
            rationIconImage.enabled = false;
            if ( thumbnailTreasure != null )
            {
                thumbnailTreasure.gameObject.SetActive(false);
            }
        }

        private void ShowThumbnailTreasure(ITreasureIconOwner reward, int? quantity)
        {
            if ( thumbnailTreasure != null )
            {
                thumbnailTreasure.gameObject.SetActive(true);
            }
            else
            {
                // Instantiated without a parent, then attached with its local values kept.
                thumbnailTreasure = GameObject.Instantiate(thumbnailTreasurePrefab);
                thumbnailTreasure.transform.SetParent(thumbnailTreasureParent, false);
            }
            thumbnailTreasure.ShowAsGray(showAsGray);
            thumbnailTreasure.Build(reward);
        }

        private void SetQuantity(ITreasureIconOwner reward, int? quantity)
        {
            if ( NeedQuantity(reward, quantity) )
            {
                quantityObject.SetActive(true); 
                // Example: 12345 is shown as 12,345.
                quantityText.text = ((int)quantity).ToString("#,0"); 
                // Scales the font with this object's height. A height of 260 gives 26 * 260 / 130
                // = 52, and a height of 65 gives 13.
                quantityText.fontSize = Mathf.RoundToInt(DefaultQuantityFontSize * (transform as RectTransform).rect.height / DefaultObjectHeight);
            }
            else
            {
                quantityObject.SetActive(false); 
            }
        }

        /// <summary>
        /// Currencies show any non-null count, even 1. Other treasures hide a count of exactly 1,
        /// so a single item shows no number while a count of 3 shows 3.
        /// </summary>
        private bool NeedQuantity(ITreasureIconOwner reward, int? quantity)
        {
            if ( quantity == null )
            {
                return false;
            }
            if ( reward.TreasureType == (int)TreasureEnum.Ration || reward.TreasureType == (int)TreasureEnum.Gold || reward.TreasureType == (int)TreasureEnum.Gem )
            {
                return true;
            }
            return (int)quantity != 1;
        }
    }
}
