/*
 * Collects fixed values for the island scene: sound effect handles loaded from one SE sheet, tile
 * and warehouse limits, timings and the castle's identity. Most members are static or const;
 * MaxWarehouseTileCount and floaterHeightValue are instance members and are reached through the
 * singleton.
 */
using System;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Sounds.CriWare;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Constants;
using Elrezo;
using UnityEngine;

using static Belretec.Common.Enum.TreasureEnum;
using SE = Belretec.Common.Sounds.CriWare.SoundInfo;

namespace Belretec.Island
{
    [CriWareSoundConstant]
    public class IslandConstants : IslandSingletonMonoBehaviour<IslandConstants>
    {
        public static readonly Vector3 InvisiblePosition = new Vector3(1024, 1024, 1024);

        public static readonly ISoundPlayable NormalBGM = BGMConst.Island;

        private const string SESheet = "Download/SE/Island";

        public static readonly ISoundPlayable ConnectingSE = SE.SE(SESheet, "DivideIsland");
        public static readonly ISoundPlayable PickSE = SE.SE(SESheet, "PickTreasure");
        public static readonly ISoundPlayable CaptainEntrySE = SE.SE(SESheet, "EnterCaptain");
        public static readonly ISoundPlayable SelectTileSE = SE.SE(SESheet, "SelectTile");
        public static readonly ISoundPlayable LandingSE = SE.SE(SESheet, "Landing");

        /// <summary>
        /// The five handles above collected in one array; a new SE handle must be added here as
        /// well to reach code that walks this array.
        /// </summary>
        public static readonly ISoundPlayable[] SEArray = new[]
        {
            ConnectingSE,
            PickSE,
            CaptainEntrySE,
            SelectTileSE,
            LandingSE,
        };

        public static readonly float LiftingHeight = 0.5f;

        public const float TileBaseSideColliderHeight = 1f;

        public const int MaxSelectingTilesCountInWarehouse = 10;

        /// <summary>
        /// Reads the warehouse limit from the cached user info, and falls back to 50 when the cache
        /// holds no value.
        /// </summary>
        public int MaxWarehouseTileCount
        {
            get
            {
                return UserInfoCache.Instance
                    .Get()
                    .Map(user => user.userInfo.maxWarehouseTile)
                    .GetOrElse(50);
            }
        }

        public CycleValue floaterHeightValue;

        /// <summary>
        /// Being a power of two, 1/64 is exactly representable as a float.
        /// </summary>
        public const float ToleranceOfNeighborTilePosition = 0.015625f; // = 2^-6

        /// <summary>
        /// 5 × 60 = 300 seconds.
        /// </summary>
        public const double SecondsToRepick = 5 * 60;

        // 本来は整数だが、UnityJsonだと32bit整数にしか対応していないので、
        // なんとなく回避して配給数を他のステータスと同様に扱いたい
        public const int MaxRation = 10000;

        public const int MaxDisplayTileCount = 20;

        public const int IslandRadius = 4;

        /// <summary>
        /// The castle sits at the hexagonal origin (0, 0).
        /// </summary>
        public static readonly HexagonalCoordinates CastleCoordinates = new HexagonalCoordinates(0, 0);

        public const string StockpileTitle = "生産力";

        public const long BaseCastleId = 1;
        public const TreasureEnum CastleTreasureType = Ration;
    }
}
