/*
 * Static factory for card UI parts, each placed under the given parent transform. Every method
 * makes the same choice: if the CardPartsBuilderPrefabs singleton exists and holds a prefab for
 * that part, the prefab is cloned with CreateByComponent. Otherwise Create is called with a path
 * string built from the directory fields below. A prefab set on the singleton therefore takes
 * priority over the path for that part only, and the other parts keep using their paths.
 */
using Belretec.Common;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Card.UI
{
    public class CardPartsInstantiater : PrefabInstantiater
    {
        /// <summary>
        /// Root of the fallback paths. Static initializers run in textual order, so this field must
        /// stay above the two fields built from it. If it moved below them, it would still be null
        /// when they were built. These are plain static fields, so reassigning this one later does
        /// not update the other two.
        /// </summary>
        private static string cardPrefabDir = "Prefabs/Card/UIParts/";
        /// <summary>
        /// For example, "Prefabs/Card/UIParts/" + "CardImage/" + "WholeCard" is the fallback path
        /// used by WholeCard.
        /// </summary>
        private static string cardImagePrefabDir = cardPrefabDir + "CardImage/";
        private static string thickCardPrefabDir = cardPrefabDir + "ThickModel/";

        /// <summary>
        /// The &amp;&amp; stops at a null Instance, so the prefab property is only read when the
        /// singleton exists.
        /// </summary>
        public static WholeCardBuilder WholeCard(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.WholeCardBuilderPrefab != null) {
                return CreateByComponent<WholeCardBuilder>(CardPartsBuilderPrefabs.Instance.WholeCardBuilderPrefab, parentTransform);
            } else {
                return Create<WholeCardBuilder>(cardImagePrefabDir + "WholeCard", parentTransform);
            }
        }

        public static FullWholeCardBuilder FullWholeCard(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.FullWholeCardBuilderPrefab != null) {
                return CreateByComponent<FullWholeCardBuilder>(CardPartsBuilderPrefabs.Instance.FullWholeCardBuilderPrefab, parentTransform);
            } else {
                return Create<FullWholeCardBuilder>(cardImagePrefabDir + "FullWholeCard", parentTransform);
            }
        }

        /// <summary>
        /// The method name differs from the type it returns; the fallback prefab is named
        /// RarityPointArea.
        /// </summary>
        public static OwnedCardRarityPointBuilder RarityPointArea(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.RarityPointBuilderPrefab != null) {
                return CreateByComponent<OwnedCardRarityPointBuilder>(CardPartsBuilderPrefabs.Instance.RarityPointBuilderPrefab, parentTransform);
            } else {
                return Create<OwnedCardRarityPointBuilder>(cardImagePrefabDir + "RarityPointArea", parentTransform);
            }
        }

        public static OwnedCardLockBuilder OwnedCardLock(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.OwnedCardLockBuilderPrefab != null) {
                return CreateByComponent<OwnedCardLockBuilder>(CardPartsBuilderPrefabs.Instance.OwnedCardLockBuilderPrefab, parentTransform);
            } else {
                return Create<OwnedCardLockBuilder>(cardImagePrefabDir + "OwnedCardLock", parentTransform);
            }
        }

        /// <summary>
        /// The thick-model parts fall back to the ThickModel subdirectory instead of CardImage.
        /// </summary>
        public static ThickWholeCardBuilder ThickWholeCard(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.ThickWholeCardBuilderPrefab != null) {
                return CreateByComponent<ThickWholeCardBuilder>(CardPartsBuilderPrefabs.Instance.ThickWholeCardBuilderPrefab, parentTransform);
            } else {
                return Create<ThickWholeCardBuilder>(thickCardPrefabDir + "ThickWholeCard", parentTransform);
            }
        }

        public static ThickThumbnailBuilder ThickThumbnail(Transform parentTransform) {
            if (CardPartsBuilderPrefabs.Instance != null && CardPartsBuilderPrefabs.Instance.ThickThumbnailBuilderPrefab != null) {
                return CreateByComponent<ThickThumbnailBuilder>(CardPartsBuilderPrefabs.Instance.ThickThumbnailBuilderPrefab, parentTransform);
            } else {
                return Create<ThickThumbnailBuilder>(thickCardPrefabDir + "ThickThumbnail", parentTransform);
            }
        }
    }
}
