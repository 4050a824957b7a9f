/*
 * Declares treasure rows with an icon path and an RGB colour, and their storage. It also declares
 * constant indexes for gems, rations and gold with an enumerator over them.
 */
using System;
using System.Collections.Generic;
using Belretec.Common.Enum;
using UnityEngine;

namespace Belretec.Common.Storage
{
    [Serializable]
    public class TreasureData : BaseStorageData
    {
        public string name;
        public string file;
        public int r;
        public int g;
        public int b;

        public string IconImagePath
        {
            get { return "Treasure/{0}/{0}".Fmt(file); }
        }

        /// <summary>
        /// Builds an opaque colour with alpha 255 from r, g and b. Each value is cast to byte, so
        /// values outside 0 to 255 keep only their low byte unless overflow checking is on; for
        /// example, 300 becomes 44.
        /// </summary>
        public Color32 Color
        {
            get { return new Color32((byte) r, (byte) g, (byte) b, 255); }
        }
    }

    public class TreasureStorage : BaseStorage<TreasureStorage, TreasureData>
    {
    }

    public class TreasureConst
    {
        /// <summary>
        /// Yields gem, ration and gold in that order, 0, 1 and 2; undefinedIndex is not included.
        /// </summary>
        public static IEnumerable<int> Enumerable()
        {
            yield return gemIndex;
            yield return rationIndex;
            yield return goldIndex;
        }

        /// <summary>
        /// 不明なのインデックス
        /// </summary>
        public const int undefinedIndex = -1;

        /// <summary>
        /// 宝石のインデックス
        /// </summary>
        public const int gemIndex = 0;

        /// <summary>
        /// 糧のインデックス
        /// </summary>
        public const int rationIndex = 1;

        /// <summary>
        /// 金のインデックス
        /// </summary>
        public const int goldIndex = 2;
    }
}
