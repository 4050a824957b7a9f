/*
 * Describes tile rows with a sorting order and lets each one act as a treasure plant. The produced
 * item type comes from TileOutputItemStorage keyed by tile id, while the card and tile ids are
 * fixed at -1. Rank and output item rows are looked up on each access, and resource paths are
 * built from file.
 */
using System;
using Belretec.Common.Enum;
using Belretec.Treasure;

namespace Belretec.Common.Storage
{
    /// <summary>
    /// タイルデータ型
    /// </summary>
    [Serializable]
    public class TileData
        : BaseStorageDataWithSortingOrder
        , ITreasurePlant
        , ITreasureIconOwner
    {
        public string tileName;

        public long destinationTileId;

        public int rarity;
        public long tileRankId;

        public int tileType;

        public int sellValue;

        public int treasureType;

        public int secondsToProduceMax;

        public int maxStockpile;

        public string file;

        public string readingName;

        public string explanation;

        /// <summary>
        /// File "abc" gives "Island/Icon/abc/abc"; the 3D and node prefab paths use the same
        /// doubled pattern.
        /// </summary>
        public string TileImagePath
        {
            get { return "Island/Icon/{0}/{0}".Fmt(file); }
        }

        /// <summary>
        /// Uses the same test as IsCastle, so it is true only for Castle tiles.
        /// </summary>
        public bool IsFixing
        {
            get
            {
                //現段階ではタイルの種類によって判定
                return tileType == (int) TileType.Castle;
            }
        }

        public bool IsCastle
        {
            get
            {
                //現段階ではタイルの種類によって判定
                return tileType == (int) TileType.Castle;
            }
        }

        /// <summary>
        /// タイルの3dモデルパスを取得する。
        /// </summary>
        public string Tile3DPrefabPath
        {
            get { return "Island/Tile3Ds/{0}/{0}".Fmt(file); }
        }

        /// <summary>
        /// タイルのノードプレハブへのパスを取得する
        /// </summary>
        public string TileNodesPrefabPath
        {
            get { return "Island/TileNodes/{0}/{0}".Fmt(file); }
        }

        public Elrezo.Option<TileRankData> TileRankData
        {
            // Looks up tileRankId in TileRankStorage on each access.
            get { return TileRankStorage.Instance.GetDataById(tileRankId); }
        }

        /// <summary>
        /// Keyed by this tile's id, not by an item type; the result is None when no output row has
        /// this tileId.
        /// </summary>
        public Elrezo.Option<TileOutputItemData> TileOutputItemData
        {
            get { return TileOutputItemStorage.Instance.GetDataByTileId(id); }
        }

        public int TreasureType
        {
            get { return treasureType; }
        }

        /// <summary>
        /// Tiles never yield card or tile treasure, so both ids are fixed at -1.
        /// </summary>
        public long TreasureCardId
        {
            get { return -1; }
        }

        public long TreasureTileId
        {
            get { return -1; }
        }

        /// <summary>
        /// These back ITreasurePlant; a maxStockpile of 0 makes CanProduceTreasure return false.
        /// </summary>
        public int SecondsToProduceMax
        {
            get { return secondsToProduceMax; }
        }

        public int MaxStockpile
        {
            get { return maxStockpile; }
        }

        /// <summary>
        /// Reads the output row on each call without checking treasureType. A tile with no output
        /// row logs an error with its id and returns -1; otherwise the row's itemType is returned.
        /// </summary>
        public int TreasureItemType
        {
            get
            {
                var tileOutputItemDataOption = TileOutputItemData;
                if (tileOutputItemDataOption.IsEmpty)
                {
                    Debug.LogError("cannot find tile output item: TileId = " + id);
                    return -1;
                }
                return tileOutputItemDataOption.Get().itemType;
            }
        }
    }

    /// <summary>
    /// タイルストレージ
    /// </summary>
    public class TileStorage : BaseStorageWithSortingOrder<TileStorage, TileData>
    {
    }
}
