/*
 * Shows one receipt as two blocks, the optional icon and head text on the left and the count text
 * on the right, and reports their widths for row alignment.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.PresentBox {
    public class ReceiptResultElement : MonoBehaviour {
        /// <summary>
        /// Count with group separators after an x, so 1234 becomes x1,234 under a culture that uses
        /// commas.
        /// </summary>
        private const string format = "x{0:#,0}";
        public const float BlockInterval = 8f;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private Text headText;

        [SerializeField]
        private Text countText;

        [SerializeField]
        private RectTransform leftBlock;

        [SerializeField]
        private RectTransform rightBlock;

        public ReceiptSize Set(Receipt receipt) {
            if (receipt.IconSprite != null) {
                iconImage.enabled = true;
                iconImage.sprite = receipt.IconSprite;
            }
            else {
                iconImage.enabled = false;
            }

            headText.text = receipt.HeadString;
            headText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, headText.preferredWidth);

            countText.text = string.Format(format, receipt.Count);

            // The left width counts the icon only when it is shown.
            return new ReceiptSize(headText.preferredWidth + (iconImage.enabled ? iconImage.rectTransform.rect.width : 0f), countText.preferredWidth);
        }

        public void Adjust(float maxLeftBlockWidth, float maxRightBlockWidth) {
            // With left 120 and right 40, diff is 40, so the left block goes to x 36 and the right
            // to x 44, keeping the 8-unit gap between them.
            var diff = (maxLeftBlockWidth - maxRightBlockWidth) / 2f;

            leftBlock.anchoredPosition = new Vector2(diff - BlockInterval / 2f, leftBlock.anchoredPosition.y);
            rightBlock.anchoredPosition = new Vector2(diff + BlockInterval / 2f, rightBlock.anchoredPosition.y);
        }
    }
}
