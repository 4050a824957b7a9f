/*
 * One bench slot that either shows a thumbnail for an owned tile or stays empty. The thumbnail
 * builder is created lazily on the first show and then reused: later ids rebuild it in place, and
 * hiding moves it to IslandConstants.InvisiblePosition instead of destroying it.
 */
using Belretec.Common.UI;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileUpgrade
{
    /// <summary>
    /// gridLayoutに並べる空白の親片
    /// </summary>
    public class TileUpgradeBenchItem : MonoBehaviour
    {
        [SerializeField]
        private ThumbnailTileBuilder thumbnailTilePrefab;

        [SerializeField]
        private Image blankImage;

        private ThumbnailTileBuilder thumbnailTileBuilder;

        /// <summary>
        /// ownedTileIdの情報を受け取り、必要に応じてサムネイルの作成を行う
        /// </summary>
        public void Init(Option<long> ownedTileId)
        {
            if (ownedTileId.IsDefined)
            {
                ShowThumbnailTile(ownedTileId.Get());
            }
            else
            {
                HideThumbnailTile();
            }
        }

        /// <summary>
        /// サムネイルを作成する
        /// </summary>
        private void ShowThumbnailTile(long ownedTileId)
        {
            if (thumbnailTileBuilder == null)
            {
                // Created once per slot and kept; SetParent with worldPositionStays false makes it
                // take the slot's local layout.
                thumbnailTileBuilder = Instantiate(thumbnailTilePrefab);
                thumbnailTileBuilder.transform.SetParent(this.transform, false);
            }

            thumbnailTileBuilder.Build(new ThumbnailTileParameterByOwnedTileId(ownedTileId));
            // Each show resets the position, which also brings back a builder moved away by an
            // earlier hide.
            thumbnailTileBuilder.transform.localPosition = thumbnailTilePrefab.transform.position;
            blankImage.enabled = true;
        }

        /// <summary>
        /// サムネイルを非表示にする
        /// </summary>
        private void HideThumbnailTile()
        {
            if (thumbnailTileBuilder != null)
            {
                thumbnailTileBuilder.transform.position = IslandConstants.InvisiblePosition;
            }

            blankImage.enabled = true;
        }
    }
}
