/*
 * Pairs one owned tile with the list of its position entries so that both travel as a single info
 * object.
 */
using System.Collections.Generic;

namespace Belretec.Network.API.Models
{
    [InfoType("OwnedTileAppendInfo")]
    public class OwnedTileAppendInfo : InfoBase
    {
        public OwnedTileInfo ownedTileInfo;

        public List<OwnedTilePositionInfo> ownedTilePositionInfo;

        #region Checked Constructor

        // ReSharper disable once UnusedMember.Global
        public OwnedTileAppendInfo()
        {
        }

        /// <summary>
        /// Stores both references as given; the list is not copied, so later changes the caller
        /// makes to it show through here.
        /// </summary>
        public OwnedTileAppendInfo(OwnedTileInfo ownedTileInfo, List<OwnedTilePositionInfo> ownedTilePositionInfo)
        {
            this.ownedTileInfo = ownedTileInfo;
            this.ownedTilePositionInfo = ownedTilePositionInfo;
        }

        #endregion

        public override string ToString()
        {
            return $"OwnedTileAppendInfo ( ownedTileInfo: {ownedTileInfo}, ownedTilePositionInfo: {ownedTilePositionInfo})";
        }
    }
}
