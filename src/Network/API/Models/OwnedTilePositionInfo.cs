/*
 * Carries an owned tile's grid position (x, y) plus client-side bookkeeping that the constructor
 * does not set: a sync flag and the last API Result. Equality is by value over ownedTileId, x and
 * y only. Two records for the same tile at the same place therefore compare equal whatever their
 * IsSynchronized or LastAPI values. Coordinates turns the stored pair into a HexagonalCoordinates
 * value.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Elrezo.Concurrent;
using Belretec.Island;


namespace Belretec.Network.API.Models
{
    [InfoType("OwnedTilePositionInfo")]
    public class OwnedTilePositionInfo : InfoBase
    {
        public long                  ownedTileId;
        public int                   x;
        public int                   y;

        /// <summary>
        /// Starts true, so a freshly built or deserialized record counts as matching the server
        /// until code sets it false after a local-only change.
        /// </summary>
        private bool isSynchronized = true;
        /// <summary>
        /// Only stored and handed back through LastAPI; nothing in this class reads it.
        /// </summary>
        private Result lastAPI;

        public OwnedTilePositionInfo()
        {
        }

        public OwnedTilePositionInfo(long ownedTileId,
                                     int x,
                                     int y)
        {
            this.ownedTileId = ownedTileId;
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "OwnedTilePositionInfo ( " +
                       "ownedTileId: " + this.ownedTileId + ", " +
                       "x: " + this.x + ", " +
                       "y: " + this.y + ")";
        }

        #region

        // サーバーと比較して、位置情報が新しいかどうか.
        //
        //  true    : 同期されている
        //  false   : 位置情報をローカルだけ更新した場合などの理由で、未同期
        public bool IsSynchronized
        {
            get { return this.isSynchronized; }
            set { this.isSynchronized = value; }
        }

        public Result LastAPI
        {
            get { return this.lastAPI; }
            set { this.lastAPI = value; }
        }

        public override bool Equals(object obj)
        {
            // build-in check 1
            if (null == obj) return false;

            // build-in check 2
            if (!(obj is OwnedTilePositionInfo)) return false;

            // Delegates with the operands swapped. EqualsAsSameClass compares the same three
            // fields either way round, so the result does not depend on which side calls.
            OwnedTilePositionInfo tilePositionInfo = (OwnedTilePositionInfo)obj;
            return tilePositionInfo.EqualsAsSameClass(this);
        }

        public bool EqualsAsSameClass(OwnedTilePositionInfo positionInfo)
        {
            return (this.ownedTileId == positionInfo.ownedTileId
                        && this.x == positionInfo.x
                        && this.y == positionInfo.y);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public HexagonalCoordinates Coordinates {
            // Builds a new value on each read, so an update to x or y shows up on the next access
            // with no cached copy to refresh.
            get { return new HexagonalCoordinates(this.x, this.y); }
        }

        #endregion
    }
}
