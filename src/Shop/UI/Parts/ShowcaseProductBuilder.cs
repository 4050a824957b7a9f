/*
 * Fills one showcase product cell from a ShowcaseProductModel. It sets the name and explanation
 * text, loads the icon asynchronously and tints the icon background and frame with the color of
 * the product's treasure type. The price is handed to ShowcaseProductPriceBuilder with a quantity
 * of one. The last requested image path is kept so that rebuilding a cell with the same product
 * skips the image load.
 */
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Shop.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Shop.UI.Parts {
    public class ShowcaseProductBuilder : BuilderBase<ShowcaseProductModel> {
        [SerializeField] private Text productName;
        [SerializeField] private Image productIconBackground;
        [SerializeField] private Image productIcon;
        [SerializeField] private Image productFrame;
        [SerializeField] private Text productExplanation;
        [SerializeField] private ShowcaseProductPriceBuilder priceBuilder;

        /// <summary>
        /// Path of the icon last requested, compared in Build so the same image is not loaded twice
        /// in a row.
        /// </summary>
        private string currentImagePath = string.Empty;

        public override void Build(ShowcaseProductModel model) {
            productName.text = model.name;
            productExplanation.text = model.explanation;
            if(currentImagePath != model.imagePath) {
                productIcon.gameObject.SetActive(false);
                StartCoroutine(LoadImageAsync(productIcon, model.imagePath));
                // Recorded as soon as the load starts, so a second Build with the same path while
                // the coroutine runs does not start another load.
                currentImagePath = model.imagePath;
            }

            buildByTreasure(model.treasure);
            priceBuilder.Build(model, 1);
        }

        private void buildByTreasure(ShopProductTreasureModel treasure) {
            // Looks up treasure data by the enum's integer value; if nothing is found, a warning
            // is logged and the background and frame keep whatever color they had from an earlier
            // build.
            var option = TreasureStorage.Instance.GetDataById((int)treasure.TreasureType);
            if(option.IsEmpty) {
                Debug.LogWarning("TreasureData not found. {0}".Fmt(treasure.TreasureType));
                return;
            }

            Color32 color = option.Get().Color;

            productIconBackground.color = color;
            productFrame.color = color;
        }
    }
}
