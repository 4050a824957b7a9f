/*
 * Declares tile rank rows with a sorting order and builds their icon and frame paths by appending
 * file to a fixed folder.
 */
using System;

namespace Belretec.Common.Storage
{
    /// <summary>
    /// タイルランクデータ型
    /// </summary>
    [Serializable]
    public class TileRankData : BaseStorageDataWithSortingOrder
    {
        public string rankName;
        public string file;
        public bool isRare;

        /// <summary>
        /// Uses plain concatenation rather than a doubled format: file "abc" gives
        /// "Island/Rank/Icon/abc", and the frame path gives "Island/Rank/Frame/abc".
        /// </summary>
        public string IconImagePath
        {
            get { return "Island/Rank/Icon/" + file; }
        }

        public string FrmaeImagePath
        {
            get { return "Island/Rank/Frame/" + file; }
        }
    }

    /// <summary>
    /// タイルランクストレージ
    /// </summary>
    public class TileRankStorage
        : BaseStorageWithSortingOrder<TileRankStorage, TileRankData>
    {
    }
}
