/*
 * Checks ChangeRecord, the snapshot of client tiles used for undo. A record taken before editing
 * differs, tile by tile, from one taken after, and it equals a new one again once every tile is
 * back where it was. Tiles are client tile components set up from server data, with or without a
 * position.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Cache;
using Belretec.Island;
using Belretec.Network.API.Models;
using UnityEngine;
using Xunit;

namespace Game.Tests.Island
{
    /// <summary>
    /// Editing: the undo records that ChangeHistory keeps of the client tiles.
    /// </summary>
    public class ChangeRecordTests
    {
        private static ClientTile Tile(long ownedTileId, HexagonalCoordinates? coordinates)
        {
            // The owned tile id is passed again as the third value, and the tile id is 100 more;
            // only the owned id is asserted on.
            var info = new OwnedTileInfo(ownedTileId, 100 + ownedTileId, ownedTileId, DateTime.MinValue, 0, false);
            // A tile without coordinates gets no position info, and that is how the stored tile
            // starts in the warehouse.
            var position = coordinates.HasValue
                ? new OwnedTilePositionInfo(ownedTileId, coordinates.Value.x, coordinates.Value.z)
                : null;
            var tile = new GameObject().AddComponent<ClientTile>();
            tile.Init(new ServerTile(info, position));
            return tile;
        }

        /// <summary>
        /// Returns the tile as its update interface, through which Lift, Place and MoveToWarehouse
        /// are reached.
        /// </summary>
        private static IClientTileUpdateAccessor Edit(ClientTile tile)
        {
            return tile;
        }

        [Fact]
        public void AnEditDiffersFromTheRecordUntilItIsPutBack()
        {
            var castle = Tile(1, new HexagonalCoordinates(0, 0));
            var house = Tile(2, new HexagonalCoordinates(2, 0));
            var stored = Tile(3, null);
            var tiles = new[] { castle, house, stored };
            var before = new ChangeRecord(tiles);
            Assert.True(stored.State == ClientTileState.Warehouse && house.IsPlacing);

            Edit(house).Lift();
            // A new record is taken because a record keeps the state from when it was made; the
            // lifted house shows only in the new one.
            Assert.True(new ChangeRecord(tiles).HasLiftingTile());

            Edit(house).Place(new HexagonalCoordinates(1, 1));
            Edit(stored).Place(new HexagonalCoordinates(4, 0));
            var after = new ChangeRecord(tiles);
            Assert.False(after.HasLiftingTile());
            // The castle is untouched, so only house 2, which moved, and tile 3, which left the
            // warehouse, differ.
            Assert.Equal(new HashSet<long> { 2, 3 }, before.GetDifference(after).Differs);
            Assert.False(before.Equals(after));

            Edit(house).Place(new HexagonalCoordinates(2, 0));
            Edit(stored).MoveToWarehouse();
            // With the house back at (2, 0) and tile 3 stored again, the records are equal, even
            // though both tiles went through other states.
            Assert.True(before.Equals(new ChangeRecord(tiles)));
        }

        [Fact]
        public void TilesKnownToOneRecordOnlyCountAsDifferences()
        {
            var house = Tile(2, new HexagonalCoordinates(2, 0));
            var stored = Tile(3, null);
            var before = new ChangeRecord(new[] { house, stored });

            var withoutStored = new ChangeRecord(new[] { house });
            // Tile 3 is in only one of the records, and it counts as a difference whichever side
            // is asked.
            Assert.Equal(new HashSet<long> { 3 }, withoutStored.GetDifference(before).Differs);
            Assert.Equal(new HashSet<long> { 3 }, before.GetDifference(withoutStored).Differs);
        }
    }
}
