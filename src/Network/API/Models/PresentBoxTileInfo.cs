/*
 * Holds only the tile id for a PresentBoxInfo, which uses it for the TileStorage lookup and
 * TreasureTileId.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;


namespace Belretec.Network.API.Models
{
    [InfoType("PresentBoxTileInfo")]
    public class PresentBoxTileInfo : InfoBase
    {
        public long  tileId;

        public PresentBoxTileInfo()
        {
        }

        public PresentBoxTileInfo(long  tileId)
        {
            this.tileId = tileId;
        }

        public override string ToString()
        {
            return "PresentBoxTileInfo ( " +
                       "tileId: " + this.tileId + ")";
        }
    }
}
