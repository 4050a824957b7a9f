/*
 * Defines ClientTile sort keys for rank, ration and stockpile, plus a PreservedSortKeys collection
 * that registers the tile keys and picks a starting key per UI. Each key supplies an Id, a
 * Japanese display name, a normal-order comparison and a default reverse flag. ClientTileSortKeys
 * adds its keys in a fixed order, then chooses the initial key from the UI id.
 */
using Belretec.Common.Storage;
using Belretec.Island;
using Elrezo;
using Belretec.Common.Storage.Local;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Enum;

namespace Belretec.Common.UI.SortAndFilter
{
    public class ClientTileSortKeyRank : SortKey<ClientTile> {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileRank; } }
        public override string Name { get { return "ランク"; } }

        /// <summary>
        /// Tiles with no tile data or no rank data compare as long.MaxValue, so in normal order
        /// they fall after every ranked tile, and two such tiles compare equal.
        /// </summary>
        protected override int CompareNormalOrder(ClientTile t1, ClientTile t2) {
            return
                (t1.TileData.FlatMap(tile => tile.TileRankData).Map(tileRank => tileRank.sortingOrder).GetOrElse (long.MaxValue)).CompareTo(
                (t2.TileData.FlatMap(tile => tile.TileRankData).Map(tileRank => tileRank.sortingOrder).GetOrElse (long.MaxValue)));
        }
        protected override bool DefaultReverseOrder { get { return true; } }
    }

       public class ClientTileSortKeyRation : ClientTileSortKeyProductionBase {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileRation; } }
        public override string Name { get { return "食料"; } }

        /// <summary>
        /// Only the resource type is chosen here; the comparison itself comes from
        /// ClientTileSortKeyProductionBase.
        /// </summary>
        protected override TreasureEnum ProductionType 
        {
            get {
                return TreasureEnum.Ration;
            }
        }
        protected override bool DefaultReverseOrder { get { return true; } }
    }

    public class ClientTileSortKeyStockpile : SortKey<ClientTile> {
        public override SortKeyEnum Id { get { return SortKeyEnum.ClientTileStockpile; } }
        public override string Name { get { return "貯蓄量"; } }

        /// <summary>
        /// A missing tile counts as 0. For example, 120 against 80 gives 40, so the first tile
        /// sorts after the second in normal order.
        /// </summary>
        protected override int CompareNormalOrder(ClientTile t1, ClientTile t2) {
            return t1.TileData.Map(tile => tile.MaxStockpile).GetOrElse (0) - t2.TileData.Map(tile => tile.MaxStockpile).GetOrElse (0);
        }
        protected override bool DefaultReverseOrder { get { return true; } }
    }

    public class ClientTileSortKeys : PreservedSortKeys<ClientTile, SortKey<ClientTile>> {
        public ClientTileSortKeys(UIUsingSortAndFilter uiId) : base(uiId) {}
        /// <summary>
        /// Each key is added once, in this order: newer, name, ration, gold, gem, item, rank,
        /// stockpile.
        /// </summary>
        protected override void CreateDefaultSortKeyList() {
            AddDefaultSortKey(new ClientTileSortKeyNewer());
            AddDefaultSortKey(new ClientTileSortKeyName());
            AddDefaultSortKey(new ClientTileSortKeyRation());
            AddDefaultSortKey(new ClientTileSortKeyGold());
            AddDefaultSortKey(new ClientTileSortKeyGem());
            AddDefaultSortKey(new ClientTileSortKeyItem());
            AddDefaultSortKey(new ClientTileSortKeyRank());
            AddDefaultSortKey(new ClientTileSortKeyStockpile());
        }

        protected override void SetFirstSettings(UIUsingSortAndFilter uiId) 
        {
            // Tile warehouse and tile upgrade both start on the newer key with the flag false; any
            // other UI id gets no initial key.
            switch (uiId) {
                case UIUsingSortAndFilter.TileWarehouse:
                    AddCurrentSortKey (SortKeyEnum.ClientTileNewer, false);
                    break;

                case UIUsingSortAndFilter.TileUpgrade:
                    AddCurrentSortKey (SortKeyEnum.ClientTileNewer, false);
                    break;
            }
        }
    }

}
