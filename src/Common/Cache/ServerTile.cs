using System;
using Belretec.Island;
using Belretec.Network.API.Models;

namespace Belretec.Common.Cache
{
    /// <summary>
    /// An owned tile as the server has it, with its position when it stands on the island. A tile
    /// without a position is in the warehouse.
    /// </summary>
    public class ServerTile : OwnedTileInfo, IOwnedTile
    {
        public ServerTile(OwnedTileInfo info, OwnedTilePositionInfo position = null)
            : base(info.ownedTileId, info.tileId, info.coreOwnedTileId, info.lastPick, info.carryOver, info.locked)
        {
            if (position != null)
            {
                Coordinates = position.Coordinates;
            }
        }

        public HexagonalCoordinates? Coordinates { get; private set; }

        public bool IsVisible
        {
            get { return Coordinates.HasValue; }
        }

        public bool IsInvisible
        {
            get { return !IsVisible; }
        }

        public DateTime LastPick
        {
            get { return lastPick; }
        }

        public long CarryOver
        {
            get { return carryOver; }
        }
    }
}
