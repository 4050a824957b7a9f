/*
 * Shows the image of one tile. The image is hidden first, the tile data is looked up by id in tile
 * storage, and the tile's image path is then loaded by coroutine.
 */
using Belretec.Common;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Storage;

namespace Belretec.Island.UI.Common
{
    public class TileSingleImageBuilder : Belretec.Common.UI.PartsBuilder.BuilderBase<Option<long>>
    {
        [SerializeField]
        Image tileImage;

        public override void Build(Option<long> tileId)
        {
            tileImage.enabled = false;

            var option = tileId.FlatMap(id => TileStorage.Instance.GetDataById(id));
            // An absent id, or an id that storage does not know, leaves the image hidden.
            if (option.IsEmpty)
            {
                return;
            }

            var tileData = option.Get();
            StartCoroutine(
                LoadImageAsync(tileImage, tileData.TileImagePath));
        }
    }
}
