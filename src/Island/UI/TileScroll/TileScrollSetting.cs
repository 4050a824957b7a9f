/*
 * Abstract source of a tile scroll's selection list and maximum size. By default a tile can be
 * selected only while fewer than the maximum are selected; for example, 3 selected out of 3
 * refuses.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island.UI.TileScroll
{
    public abstract class TileScrollSetting : MonoBehaviour
    {
        public abstract ListWithChangedEvent<long> SelectingOwnedTileIds { get; }
        public abstract int MaxSelectingTilesCount { get; }

        public virtual bool CanSelect(long ownedTileId)
        {
            return SelectingOwnedTileIds.Count < MaxSelectingTilesCount;
        }
    }
}
