/*
 * Replaces the base builder's images with thumbnails. A card thumbnail and a treasure thumbnail
 * are each created on first use and kept. Each build shows one and hides the other, so a reused
 * slot can switch between reward kinds.
 */
using Belretec.Common.UI.PartsBuilder;
using Belretec.Treasure;
using UnityEngine;

namespace Belretec.Summon.UI.Effect {
    public class ResultThumbnailBuilder : ResultCardBuilder {
        [SerializeField]
        private ThumbnailTreasureBuilder thumbnailTreasurePrefab;

        private ThumbnailCardBuilder thumbnailCardBuilder;
        private ThumbnailTreasureBuilder thumbnailTreasureBuilder;

        protected override void InitCardImage(Transform cardParent, long cardId) {
            if (thumbnailCardBuilder == null) {
                // カードのサムネ作成
                thumbnailCardBuilder =
                    ThumbnailCardAssets.Instance.InstantiateThumbnailCard(
                        parent: cardParent);
            }

            // Reactivated because a previous treasure reward may have hidden it.
            thumbnailCardBuilder.gameObject.SetActive(true);
            thumbnailCardBuilder.SetThumbnailByCardId(cardId);
            thumbnailCardBuilder.SetStar(true);
            thumbnailCardBuilder.Build();

            if (thumbnailTreasureBuilder != null) {
                // Hidden so only the card thumbnail shows when the slot switches from a treasure
                // reward.
                thumbnailTreasureBuilder.gameObject.SetActive(false);
            }
        }

        protected override void InitTreasureImage(Transform cardParent, ITreasureIconOwner treasure) {
            if (thumbnailTreasureBuilder == null) {
                thumbnailTreasureBuilder = Instantiate(thumbnailTreasurePrefab);
                thumbnailTreasureBuilder.transform.SetParent(cardParent, false);
                // Placed first among cardParent's children. It is created from the serialized
                // prefab, unlike the card thumbnail, which comes from ThumbnailCardAssets.
                thumbnailTreasureBuilder.transform.SetAsFirstSibling();
            }

            thumbnailTreasureBuilder.gameObject.SetActive(true);
            thumbnailTreasureBuilder.Build(treasure);

            if (thumbnailCardBuilder != null) {
                thumbnailCardBuilder.gameObject.SetActive(false);
            }
        }
    }
}
