/*
 * Shows a treasure thumbnail. Ration, gold and gem use sprites set in the inspector, while an item
 * type loads its icon by path through AssetDownloadManager. loadedPath and loadingPath track which
 * item icon is shown or in flight, so repeated builds for the same icon do nothing and callbacks
 * from superseded loads are dropped. Unknown treasure types only log an error.
 */
using UnityEngine;
using UnityEngine.UI;
using Elrezo;
using AssetFileLoaders;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Treasure;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ThumbnailProductionTypeBuilder : BuilderBase<ITreasureIconOwner>
    {
        [SerializeField]
        private Image thumbnailImage;
        [SerializeField]
        private Sprite rationSprite;
        [SerializeField]
        private Sprite goldSprite;
        [SerializeField]
        private Sprite gemSprite;

        /// <summary>
        /// The path of the item icon now shown. It is empty when a fixed sprite is shown or a new
        /// load has begun.
        /// </summary>
        private string loadedPath = string.Empty; 
        /// <summary>
        /// The path of the item icon being downloaded. It is empty when nothing is pending.
        /// </summary>
        private string loadingPath = string.Empty; 
        public override void Build(ITreasureIconOwner reward)
        {
            switch ( reward.TreasureType )
            {
            case (int)TreasureEnum.Ration:
                thumbnailImage.sprite = rationSprite;
                thumbnailImage.enabled = true;
                // Clearing both paths makes any pending item load discard its result, and lets the
                // same item icon load again later.
                loadedPath = string.Empty;
                loadingPath = string.Empty;
                break;
            case (int)TreasureEnum.Gold:
                thumbnailImage.sprite = goldSprite;
                thumbnailImage.enabled = true;
                loadedPath = string.Empty;
                loadingPath = string.Empty;
                break;
            case (int)TreasureEnum.Gem:
                thumbnailImage.sprite = gemSprite;
                thumbnailImage.enabled = true;
                loadedPath = string.Empty;
                loadingPath = string.Empty;
                break;
            case (int)TreasureEnum.Item:
                Option<ItemData> itemOption = ItemStorage.Instance.GetDataByItemType(reward.TreasureItemType);
                if ( itemOption.IsEmpty )
                {
                    Debug.LogError("undefined item type: " + reward.TreasureItemType);
                    return;
                }
                var path = itemOption.Get().IconImagePath;
                // Example: building the same item twice while its icon downloads starts only one
                // load. Once that load finishes, loadedPath matches and the image is left as it
                // is.
                if ( path == loadedPath || path == loadingPath )
                {
                    return;
                }
                loadedPath = string.Empty;
                loadingPath = path;
                // Hidden until the new sprite arrives, so the previous icon is not shown in the
                // meantime.
                thumbnailImage.enabled = false;
                StartCoroutine(AssetDownloadManager.Instance.LoadAsync<Sprite>(path, (spriteOption) => 
                {
                    // A newer Build has changed loadingPath, so this result is stale and is
                    // ignored.
                    if ( loadingPath != path )
                    {
                        return;
                    }
                    if ( spriteOption.IsEmpty )
                    {
                        // On failure the image stays hidden, and because neither path now holds
                        // this one, a later Build may try it again.
                        loadingPath = string.Empty;
                        return;
                    }
                    thumbnailImage.sprite = spriteOption.Get();
                    thumbnailImage.enabled = true;
                    loadedPath = loadingPath;
                    loadingPath = string.Empty;
                }));
                break;
            default:
                Debug.LogError("unexpected production type: " + reward.TreasureType);
                break;
            }
        }
    }
}
