/*
 * Holds one owned tile as public fields, set either one by one after the empty constructor or all
 * at once, and exposes it as a treasure icon owner. Tile master data is not stored here. TileData
 * looks it up in TileStorage by tileId on every access, and IconImagePath builds on that lookup,
 * so both reflect whatever TileStorage holds at call time.
 */
using System;
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Common.Storage;
using Belretec.Island;
using Belretec.Treasure;


namespace Belretec.Network.API.Models
{
    [InfoType("OwnedTileInfo")]
    public class OwnedTileInfo : InfoBase, ITreasureIconOwner
    {
        public long           ownedTileId;
        public long           tileId;
        public long           coreOwnedTileId;
        public DateTime       lastPick;
        public long           carryOver;
        public bool           locked;

        public OwnedTileInfo()
        {
        }

        public OwnedTileInfo(long ownedTileId,
                             long tileId,
                             long coreOwnedTileId,
                             DateTime lastPick,
                             long carryOver,
                             bool locked)
        {
            this.ownedTileId = ownedTileId;
            this.tileId = tileId;
            this.coreOwnedTileId = coreOwnedTileId;
            this.lastPick = lastPick;
            this.carryOver = carryOver;
            this.locked = locked;
        }

        public override string ToString()
        {
            return "OwnedTileInfo ( " +
                       "ownedTileId: " + this.ownedTileId + ", " +
                       "tileId: " + this.tileId + ", " +
                       "coreOwnedTileId: " + this.coreOwnedTileId + ", " +
                       "lastPick: " + this.lastPick + ", " +
                       "carryOver: " + this.carryOver + ", " +
                       "locked: " + this.locked + ")";
        }

        public Option<TileData> TileData                    { get { return TileStorage.Instance.GetDataById(this.tileId); } }
        /// <summary>
        /// Falls back to an empty string when tileId has no entry in TileStorage, so no tile data
        /// means no path rather than an error.
        /// </summary>
        public string           IconImagePath               { get { return TileData.Map(x => TreasureUtility.GetThumbnaiTreasureImagePath(x)).GetOrElse(string.Empty); } }
        /// <summary>
        /// True when the record is its own core. For example, ownedTileId 15 with coreOwnedTileId
        /// 15 is core, while ownedTileId 20 pointing at 15 is not.
        /// </summary>
        public bool             IsCore                      { get { return this.coreOwnedTileId == this.ownedTileId; } }

        #region ITreasureOwner

        /// <summary>
        /// Fixed at 4, the same code PresentBoxInfo.IsIsland tests. The card and item ids below are
        /// -1, the sentinel PresentBoxInfo also reports when those parts are absent.
        /// </summary>
        public int  TreasureType                            { get { return 4; } }
        public int  TreasureItemType                        { get { return -1; } }
        public long TreasureCardId                          { get { return -1; } }
        public long TreasureTileId                          { get { return this.tileId; } }

        #endregion
    }
}
