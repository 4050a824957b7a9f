/*
 * Storage for rows linking a shop product to a tile.
 */
namespace Belretec.Common.Storage
{
    public class ShopProductTileStorage : BaseStorage<ShopProductTileStorage, ShopProductTileData>
    {
        
    }

    public class ShopProductTileData : BaseStorageData
    {
        public long shopProductId;
        public long tileId;
        private TileData tileData;

        /// <summary>
        /// Caches the tile after the first successful lookup. A missing tile leaves null, and the
        /// lookup runs again on the next read.
        /// </summary>
        public TileData TileData
        {
            get
            {
                if (tileData == null)
                {
                    TileStorage.Instance.GetDataById(tileId).Foreach(tile =>
                    {
                        tileData = tile;
                    });
                }
                return tileData;
            }
        }

    }
}
