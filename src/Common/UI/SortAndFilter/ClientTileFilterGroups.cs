/*
 * Filters for the tile list: one matches locked tiles, and the other, built once per treasure
 * type, matches tiles of that type that can produce treasure. Each filter is wrapped in a group.
 * ClientTileFilterGroups builds the production group and then the lock group, and passes the
 * screen id to its base class, which keeps the on and off states per screen. Every filter here
 * starts off, because both filter classes return false for DefaultEnabled.
 */
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Island;
using UnityEngine;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// Matches only locked tiles; it starts off.
    /// </summary>
    public class ClientTileFilterLock : Filter<ClientTile>
    {
        public override FilterEnum Id { get { return FilterEnum.ClientTileLock; } }

        /// <summary>
        /// Off by default, so locked tiles only narrow the list once a user turns this filter on.
        /// </summary>
        public override bool DefaultEnabled => false;

        public override bool ApplyFilter(ClientTile t)
        {
            return t.IsLocked;
        }

        public override Sprite GetIconSprite(FilterAssets filterAssets)
        {
            return filterAssets.locked;
        }
    }

    /// <summary>
    /// Matches the tiles that produce one kind of treasure; it starts off.
    /// </summary>
    public class ClientTileFilterProductionType : Filter<ClientTile>
    {
        /// <summary>
        /// Set by the constructor so that one class can serve several filters: the id tells them
        /// apart, and productionType decides both what matches and which icon is shown.
        /// </summary>
        private readonly FilterEnum id;
        private readonly TreasureEnum productionType;

        public ClientTileFilterProductionType(FilterEnum id, TreasureEnum productionType)
        {
            this.id = id;
            this.productionType = productionType;
        }

        public override FilterEnum Id { get { return id; } }

        public override bool DefaultEnabled => false;

        public override bool ApplyFilter(ClientTile t)
        {
            // A tile matches only when its treasure type equals productionType (compared as an
            // int) and CanProduceTreasure is true. A tile without TileData maps to nothing, and
            // GetOrElse turns that into false, so such a tile never matches.
            return t.TileData.Map(tile => tile.TreasureType == (int)productionType && tile.CanProduceTreasure()).GetOrElse(false);
        }

        public override Sprite GetIconSprite(FilterAssets filterAssets)
        {
            switch (productionType)
            {
                case TreasureEnum.Ration:
                    return filterAssets.productionTypeRation;
                case TreasureEnum.Gold:
                    return filterAssets.productionTypeGold;
                case TreasureEnum.Gem:
                    return filterAssets.productionTypeGem;
                // Item, and any treasure type not listed above, share the item icon.
                default:
                    return filterAssets.productionTypeItem;
            }
        }
    }

    public class ClientTileFilterGroupLock : FilterGroup<ClientTile, Filter<ClientTile>>
    {
        protected override void InitFilters()
        {
            AddFilter(new ClientTileFilterLock());
        }
    }

    public class ClientTileFilterGroupProductionType : FilterGroup<ClientTile, Filter<ClientTile>>
    {
        protected override void InitFilters()
        {
            // Four filters, one for each of Ration, Gold, Gem and Item, each paired with its own
            // FilterEnum id.
            AddFilter(new ClientTileFilterProductionType(FilterEnum.ClientTileRation, TreasureEnum.Ration));
            AddFilter(new ClientTileFilterProductionType(FilterEnum.ClientTileGold, TreasureEnum.Gold));
            AddFilter(new ClientTileFilterProductionType(FilterEnum.ClientTileGem, TreasureEnum.Gem));
            AddFilter(new ClientTileFilterProductionType(FilterEnum.ClientTileItem, TreasureEnum.Item));
        }
    }

    /// <summary>
    /// The tile filters of the warehouse and upgrade screens: what a tile produces, and whether
    /// it is locked. Their on and off states are kept per screen.
    /// </summary>
    public class ClientTileFilterGroups : PreservedFilterGroups<ClientTile, Filter<ClientTile>, FilterGroup<ClientTile, Filter<ClientTile>>>
    {
        public ClientTileFilterGroups(UIUsingSortAndFilter uiId) : base(uiId)
        {
        }

        protected override void CreateDefaultFilterGroupList()
        {
            // The groups are added in this order: production type first, then lock.
            AddFilterGroup(new ClientTileFilterGroupProductionType());
            AddFilterGroup(new ClientTileFilterGroupLock());
        }

        /// <summary>
        /// Empty body: this group set adds no first settings of its own.
        /// </summary>
        protected override void SetFirstSettings(UIUsingSortAndFilter uiId)
        {
        }
    }
}
