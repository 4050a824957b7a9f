/*
 * Holds a position as an owned tile id plus a tile-local offset and derives the world position
 * from the tile's display transform on demand. The last derived world position is cached in a
 * field. When the display tile is gone, the location keeps reporting where it was last seen, or
 * the invisible position if it was never resolved.
 */
using Belretec.Common;
using System;
using UnityEngine;

namespace Belretec.Island
{
    [Serializable]
    public class LocationOnIsland
    {
        /// <summary>
        /// Starts at the invisible position so an unresolved location stays off screen; the
        /// three-argument constructor can seed it instead.
        /// </summary>
        private Vector3 worldPosition = IslandConstants.InvisiblePosition;

        private LocationOnIsland()
        {
        }

        public LocationOnIsland(
            long ownedTileId, Vector3 positionOnTile)
        {
            OwnedTileId = ownedTileId;
            PositionOnTile = positionOnTile;
        }

        public LocationOnIsland(
            long ownedTileId, Vector3 positionOnTile, Vector3 initialWorldPosition)
        {
            OwnedTileId = ownedTileId;
            PositionOnTile = positionOnTile;
            worldPosition = initialWorldPosition;
        }

        /// <summary>
        /// パーピルがいるClientTileのOwnedTileId
        /// </summary>
        /// <value>The owned tile identifier.</value>
        public long OwnedTileId { get; private set; }

        /// <summary>
        /// タイル上の位置座標
        /// </summary>
        /// <value>The position on tile.</value>
        public Vector3 PositionOnTile { get; private set; }

        /// <summary>
        /// ワールド空間での位置座標
        /// </summary>
        /// <value>The world position.</value>
        public Vector3 WorldPosition {
            get {
                // Each read recomputes and overwrites the cache when the tile exists; for example,
                // a tile at (10,0,5) with offset (1,0,2) yields and stores (11,0,7).
                var displayTileOption = DisplayTileRepository.Instance.Get(this.OwnedTileId);
                if (displayTileOption.IsEmpty)
                {
                    return this.worldPosition;
                }
                var displayTile = displayTileOption.Get();
                worldPosition = displayTile.transform.position + this.PositionOnTile;
                return worldPosition;
            }
        }

        public override string ToString()
        {
            // Reading WorldPosition here also refreshes the cached value.
            return string.Format("[LocationOnIsland: OwnedTileId={0}, PositionOnTile={1}, WorldPosition={2}]", OwnedTileId, PositionOnTile, WorldPosition);
        }
    }
}
