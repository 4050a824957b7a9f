/*
 * Captures an owned tile and its neighbours from ClientTileRepository, keyed by clock. For each
 * clock it records the neighbour's owned tile id and tile id. It also collects the tile ids whose
 * data and meshes this area needs. The data and mesh accessors query TileStorage and TileMeshYard
 * on every call. Equals compares only tile ids per clock, so two vicinities at different places
 * with the same tile layout are equal.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using System.Collections.Generic;

namespace Belretec.Island {
    public class Vicinity {
        public Vicinity(long ownedTileId) {
            var clientTileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
                .Get(ownedTileId);
            // An id unknown to the repository leaves the object empty: MainTileId and
            // MainOwnedTileId stay 0, there are no neighbours, and necessaryTileIds stays null.
            if (clientTileOption.IsEmpty) {
                return;
            }
            var clientTile = clientTileOption.Get();

            MainOwnedTileId = ownedTileId;
            MainTileId = clientTile.TileId;

            // This replaces the empty dictionary from the field initializer. neighborOwnedTileIds
            // already exists because field initializers run before the constructor body.
            neighborTileIds = new Dictionary<int, long>();
            foreach (var clock in HexagonalCoordinates.NeighborClokcs()) {
                var neighborClientTileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance
                    .NeighborTile(ownedTileId, clock);
                // A clock without a neighbour gets no entry in either dictionary, which is exactly
                // what NeighborExists checks.
                if (neighborClientTileOption.IsEmpty) {
                    continue;
                }

                var neighborClientTile = neighborClientTileOption.Get();

                neighborOwnedTileIds.Add(clock, neighborClientTile.OwnedTileId);
                neighborTileIds.Add(clock, neighborClientTile.TileId);
            }

            // Holds the main tile id plus each distinct neighbour tile id, so three neighbours of
            // the same tile count once.
            necessaryTileIds = new HashSet<long>();
            necessaryTileIds.Add(MainTileId);
            foreach (var pair in neighborTileIds) {
                var tileId = pair.Value;
                if (!necessaryTileIds.Contains(tileId)) {
                    necessaryTileIds.Add(tileId);
                }
            }
        }


        Dictionary<int, long> neighborOwnedTileIds = new Dictionary<int, long>();

        /// <summary>
        /// The argument must be non-null. Owned tile ids are not compared, so neighbours with
        /// different owned ids but the same tile ids still match.
        /// </summary>
        public bool Equals(Vicinity vicinity) {
            if (vicinity.MainTileId != MainTileId) {
                return false;
            }

            foreach (var clock in HexagonalCoordinates.NeighborClokcs()) {
                if (NeighborExists(clock) != vicinity.NeighborExists(clock)) {
                    return false;
                }
                if (!NeighborExists(clock)) {
                    continue;
                }
                if (NeighborTileId(clock) != vicinity.NeighborTileId(clock)) {
                    return false;
                }
            }

            return true;
        }

        public bool NeighborExists(int clock) {
            return neighborOwnedTileIds.ContainsKey(clock);
        }

        public IEnumerable<int> ExistingNeighborClocks() {
            foreach (var pair in neighborTileIds) {
                yield return pair.Key;
            }
        }

        public long MainOwnedTileId { get; protected set; }

        /// <summary>
        /// Throws KeyNotFoundException for a clock without a neighbour, so check NeighborExists
        /// first.
        /// </summary>
        public long NeighborOwnedTileId(int clock) {
            return neighborOwnedTileIds[clock];
        }

        public long MainTileId { get; protected set; }

        /// <summary>
        /// Throws KeyNotFoundException for a clock without a neighbour, just like
        /// NeighborOwnedTileId.
        /// </summary>
        public long NeighborTileId(int clock) {
            return neighborTileIds[clock];
        }

        /// <summary>
        /// Looks the data up on every read and calls Get on the result without checking that it is
        /// present.
        /// </summary>
        public TileData MainTileData {
            get {
                return TileStorage.Instance.GetDataById(MainTileId).Get();
            }
        }

        public TileData NeighborTileData(int clock) {
            return TileStorage.Instance.GetDataById(neighborTileIds[clock]).Get();
        }

        public TileMesh MainTileMesh {
            get {
                return TileMeshYard
                    .Instance.Get(MainTileId).Get();
            }
        }

        public TileMesh NeighborTileMesh(int clock) {
            return TileMeshYard
                .Instance.Get(neighborTileIds[clock]).Get();
        }

        Dictionary<int, long> neighborTileIds = new Dictionary<int, long>();
        public IEnumerable<long> NecessaryTileIds() {
            foreach (var id in necessaryTileIds) {
                yield return id;
            }
        }
        HashSet<long> necessaryTileIds;
    }
}
