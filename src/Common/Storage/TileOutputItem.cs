/*
 * Maps each tile to the item type it outputs and keeps an index by tileId beside the base storage,
 * filled through AddDataToDictionary and emptied in Clear. Each row can also resolve its ItemData
 * through ItemStorage's itemType index.
 */
using System;
using System.Collections.Generic;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class TileOutputItemData : BaseStorageData
    {
        public long tileId;

        public int itemType;

        /// <summary>
        /// Looks up itemType in ItemStorage on each access; the result is None when no item has
        /// that type.
        /// </summary>
        public Elrezo.Option<ItemData> ItemData
        {
            get { return ItemStorage.Instance.GetDataByItemType(itemType); }
        }
    }

    public class TileOutputItemStorage : BaseStorage<TileOutputItemStorage, TileOutputItemData>
    {
        /// <summary>
        /// Holds one entry per tileId and is kept in step with the base index by the overrides
        /// below.
        /// </summary>
        Dictionary<long, TileOutputItemData> tileKeyDictionary = new Dictionary<long, TileOutputItemData>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a second row with the same tileId, so each
        /// tile may have at most one output item row.
        /// </summary>
        protected override void AddDataToDictionary(TileOutputItemData data)
        {
            base.AddDataToDictionary(data);

            tileKeyDictionary.Add(data.tileId, data);
        }

        /// <summary>
        /// Empties the base storage and the tileId index together.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            tileKeyDictionary.Clear();
        }

        /// <summary>
        /// tileIdからTileOutputItemDataを、結果をOptioinに格納して返す
        /// </summary>
        public Elrezo.Option<TileOutputItemData> GetDataByTileId(long tileId)
        {
            // LoadAll runs before the index is read; a tileId without a row gives None.
            LoadAll();
            if (tileKeyDictionary.ContainsKey(tileId))
                return new Elrezo.Some<TileOutputItemData>(tileKeyDictionary[tileId]);
            return new Elrezo.None<TileOutputItemData>();
        }
    }
}
