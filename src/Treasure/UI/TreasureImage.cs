/*
 * Builds one treasure icon: it starts an async load of the icon sprite from the path
 * TreasureUtility derives, applies frame and background colors, and resets the quantity label to
 * one. Callers that show another count call SetQuantity after Build, as TreasureImageBuilder does.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Treasure.UI
{
    public class TreasureImage : BuilderBase<ITreasureIconOwner>
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private Image frameImage;
        [SerializeField] private Text quantityLabel;
        [SerializeField] private ThumbnailTileBuilder tileThumbnailPrefab;
        private ThumbnailTileBuilder tileThumbnailBuilder;
        static readonly string HighlightingColor = Constants.TextColorConst.ColorDictinoary[Constants.TextColorEnum.HighlightingBlackBack].Hexadecimal;
        
        public override void Build(ITreasureIconOwner owner)
        {
            // The load runs on the shared coroutine runner rather than this component, and an
            // empty path from an unknown or missing treasure is passed through unchanged.
            CoroutineRunner.Instance.SafeStartCoroutine(LoadImageAsync(iconImage, TreasureUtility.GetThumbnaiTreasureImagePath(owner)));
            BuildByTreasure(owner);
            SetQuantity(1);
        }

        public void SetQuantity(int quantity)
        {
            if (quantityLabel != null)
            {
                // For quantity 3 this produces ×3, with the number wrapped in a color tag using
                // the highlight color from the text color table.
                quantityLabel.text = $"×<color={HighlightingColor}>{quantity}</color>";
            }
        }

        public void SetColor(Color mainColor, Color subColor)
        {
            // Optional parts are null-checked so prefabs without a frame or background still
            // build.
            if (frameImage != null)
            {
                frameImage.color = mainColor;
            }

            if (backgroundImage != null)
            {
                backgroundImage.color = subColor;
            }
        }

        void BuildByTreasure(ITreasureIconOwner owner)
        {
            TreasureUtility.ApplyColor(owner, (mainColor, subColor)=>
            {
                SetColor(mainColor, subColor);
            });
        }
    }
}
