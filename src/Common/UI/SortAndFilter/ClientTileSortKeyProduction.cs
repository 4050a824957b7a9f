/*
 * Sort keys for the tile list: by owned tile id, by the reading of the name, and by how fast a
 * tile produces Gold, Gem or Item. Each key only compares in ascending order. SortKey.Compare
 * keeps the sign of that result and flips it when ReverseOrder is set. The id key and the three
 * production keys default to reversed, so the largest values come first; the name key starts
 * ascending.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Island;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// Newer tiles have larger owned tile ids.
    /// </summary>
    public class ClientTileSortKeyNewer : SortKey<ClientTile>
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileNewer; } }
        public override string Name { get { return "新着"; } }

        protected override int CompareNormalOrder(ClientTile t1, ClientTile t2)
        {
            // Ascending by OwnedTileId. With the default reverse order, the largest id, which is
            // the newest tile, comes first.
            return t1.OwnedTileId.CompareTo(t2.OwnedTileId);
        }

        protected override bool DefaultReverseOrder { get { return true; } }
    }

    /// <summary>
    /// Sorts by the reading of the tile name; a tile without data counts as an empty name.
    /// </summary>
    public class ClientTileSortKeyName : SortKey<ClientTile>
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileName; } }
        public override string Name { get { return "名前"; } }

        protected override int CompareNormalOrder(ClientTile t1, ClientTile t2)
        {
            // string.Compare without options follows the current culture's ordering rules, not
            // plain character codes.
            return string.Compare(Convert(t1), Convert(t2));
        }

        private static string Convert(ClientTile t)
        {
            // A tile without data becomes the empty string, so in ascending order it sorts before
            // every tile that has a non-empty reading.
            return t.TileData.Map(tile => tile.readingName).GetOrElse(string.Empty);
        }

        protected override bool DefaultReverseOrder { get { return false; } }
    }

    /// <summary>
    /// Sorts by how fast a tile produces the treasure of ProductionType, in stock per second.
    /// Tiles that produce another treasure, or none, count as producing nothing.
    /// </summary>
    public abstract class ClientTileSortKeyProductionBase : SortKey<ClientTile>
    {
        protected abstract TreasureEnum ProductionType { get; }

        protected override int CompareNormalOrder(ClientTile t1, ClientTile t2)
        {
            // Both tiles go through the same speed calculation, so tiles that produce nothing tie
            // at 0 and fall through to the next sort key in use.
            return ProductionSpeed(t1).CompareTo(ProductionSpeed(t2));
        }

        private double ProductionSpeed(ClientTile t)
        {
            // Calls the TileData overload below. A tile without data gives 0, the same as a tile
            // that produces nothing.
            return t.TileData.Map(tile => ProductionSpeed(tile)).GetOrElse(0d);
        }

        private double ProductionSpeed(TileData tile)
        {
            // Any other treasure type, a tile that cannot produce, or a non-positive production
            // time gives 0, so the division below never uses zero or a negative time.
            if (tile.TreasureType != (int)ProductionType || !tile.CanProduceTreasure() || tile.SecondsToProduceMax <= 0)
            {
                return 0d;
            }
            // The cast makes the division floating point. For example, a MaxStockpile of 600 with
            // 300 seconds to fill gives 2.0 stock per second.
            return (double)tile.MaxStockpile / tile.SecondsToProduceMax;
        }
    }

    public class ClientTileSortKeyGold : ClientTileSortKeyProductionBase
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileGold; } }
        public override string Name { get { return "ゴールド"; } }
        protected override TreasureEnum ProductionType { get { return TreasureEnum.Gold; } }
        protected override bool DefaultReverseOrder { get { return true; } }
    }

    public class ClientTileSortKeyGem : ClientTileSortKeyProductionBase
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileGem; } }
        public override string Name { get { return "ジェム"; } }
        protected override TreasureEnum ProductionType { get { return TreasureEnum.Gem; } }
        protected override bool DefaultReverseOrder { get { return true; } }
    }

    public class ClientTileSortKeyItem : ClientTileSortKeyProductionBase
    {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileItem; } }
        public override string Name { get { return "アイテム"; } }
        protected override TreasureEnum ProductionType { get { return TreasureEnum.Item; } }
        protected override bool DefaultReverseOrder { get { return true; } }
    }
}
