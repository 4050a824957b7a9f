/*
 * Defines the contract for a producer of treasure over time, such as a tile, and an extension that
 * decides whether a producer can produce at all. The extension reads only MaxStockpile and
 * TreasureType, so every implementer gets it without extra code.
 */
namespace Belretec.Common.Storage
{
    public interface ITreasurePlant : Belretec.Treasure.ITreasureIconOwner
    {
        /// <summary>
        /// タイルの秒数で見た作られる速度を返す。
        /// </summary>
        int SecondsToProduceMax { get; }

        /// <summary>
        /// タイルの蓄積数の最大を返す。0だと、宝を生成しない。
        /// </summary>
        int MaxStockpile { get; }

        int TreasureType { get; }

        /// <summary>
        /// TreasureTypeがCard以外の場合は-1を返す。
        /// </summary>
        long TreasureCardId { get; }

        /// <summary>
        /// TreasureTypeがTile以外の場合は-1を返す。
        /// </summary>
        long TreasureTileId { get; }

        /// <summary>
        /// TreasureTypeがItem以外の場合は-1を返す。
        /// </summary>
        int TreasureItemType { get; }
    }

    public static class TreasurePlantExtension
    {
        /// <summary>
        /// タイルが宝を生成できるかどうかを判定する。
        /// </summary>
        public static bool CanProduceTreasure(this ITreasurePlant plant)
        {
            // Both conditions must hold. A MaxStockpile of 0 or less returns false whatever the
            // type, and a positive stockpile still returns false when BaseStorageData.IsValidId
            // rejects TreasureType.
            return plant.MaxStockpile > 0 &&
                   BaseStorageData.IsValidId(plant.TreasureType);
        }
    }
}
