/*
 * Integer coordinates on a hexagonal grid in which the six neighbors lie at offsets (±2,0) and
 * (±1,±1), so every step keeps the parity of x+z. WorldPosition maps (x,z) to (x,0,z·√3), which
 * puts every neighbor two world units away. Directions are odd clock values from 1 to 11, each
 * tied to one unit offset, and clock × 30 degrees is that direction's yaw. On top of this the
 * struct provides neighbor lookup, grid distance, the nearest cell for a world point, the
 * direction between neighbors, and element-wise arithmetic on single values, arrays and lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    /// HexagonalCoordinates
    /// </summary>
    public struct HexagonalCoordinates
    {
        /// <summary>
        /// Public mutable fields; arithmetic always builds new values and never changes its
        /// operands.
        /// </summary>
        public int x;
        public int z;

        public HexagonalCoordinates(int x, int z)
        {
            this.x = x;
            this.z = z;
        }

        /// <summary>
        /// Scale applied to z so that diagonal neighbors end up as far apart as horizontal ones.
        /// </summary>
        private static readonly float root3 = Mathf.Sqrt(3f);
        private static HexagonalCoordinates zero = new HexagonalCoordinates(0, 0);
        /// <summary>
        /// Clock 1 is (1,1), whose world offset (1,0,1.732) points 30° from +z toward +x. Clock 3
        /// is (2,0), whose world offset is (2,0,0).
        /// </summary>
        private static HexagonalCoordinates unit01 = new HexagonalCoordinates(1, 1);
        private static HexagonalCoordinates unit03 = new HexagonalCoordinates(2, 0);
        private static HexagonalCoordinates unit05 = new HexagonalCoordinates(1, -1);
        private static HexagonalCoordinates unit07 = new HexagonalCoordinates(-1, -1);
        private static HexagonalCoordinates unit09 = new HexagonalCoordinates(-2, 0);
        private static HexagonalCoordinates unit11 = new HexagonalCoordinates(-1, 1);

        /// <summary>
        /// World環境での座標
        /// </summary>
        public Vector3 WorldPosition {
            get {
                // Example: (1,1) gives (1,0,1.732) and (-2,0) gives (-2,0,0); both are 2 units
                // from the origin.
                return new Vector3(x, 0, z * root3);
            }
        }

        /// <summary>
        /// Only a boxed HexagonalCoordinates can compare equal; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is HexagonalCoordinates)) return false;
            return ((HexagonalCoordinates)obj).Equals(x, z);
        }

        public bool Equals(int x, int z)
        {
            return this.x == x && this.z == z;
        }

        public override int GetHashCode()
        {
            // Example: (1,2) gives 32768 + 2 = 32770. A z value outside 15 bits overlaps x's bits,
            // so (0,32768) and (1,0) both give 32768.
            return (x << 15) + z;
        }

        public override string ToString()
        {
            return "[HexagonalCoordinates: X={0}, Z={1}]".Fmt(x, z);
        }

        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// 六角タイルのある方向での近隣座標を取得
        /// </summary>
        /// <returns>近隣座標</returns>
        /// <param name="clock">方向時刻。12時基準で、30度ごとに1時方向、2時方向…となる</param>
        public HexagonalCoordinates Neighbor(int clock)
        {
            // An even or other non-direction clock adds zero, so the result is this cell, and Unit
            // logs an error.
            return this + Unit(clock);
        }

        /// <summary>
        /// 上隣の座標
        /// </summary>
        /// <returns>上隣のポジション</returns>
        public HexagonalCoordinates Neighbor01 {
            get {
                return this + unit01;
            }
        }

        /// <summary>
        /// 右上隣の座標
        /// </summary>
        /// <returns>右上隣のポジション</returns>
        public HexagonalCoordinates Neighbor03 {
            get {
                return this + unit03;
            }
        }

        /// <summary>
        /// 右下隣の座標
        /// </summary>
        /// <returns>右下隣のポジション</returns>
        public HexagonalCoordinates Neighbor05 {
            get {
                return this + unit05;
            }
        }

        /// <summary>
        /// 下隣の座標
        /// </summary>
        /// <returns>下隣のポジション</returns>
        public HexagonalCoordinates Neighbor07 {
            get {
                return this + unit07;
            }
        }

        /// <summary>
        /// 左下隣の座標
        /// </summary>
        /// <returns>左下隣のポジション</returns>
        public HexagonalCoordinates Neighbor09 {
            get {
                return this + unit09;
            }
        }

        /// <summary>
        /// 左上隣の座標
        /// </summary>
        /// <returns>左上隣のポジション</returns>
        public HexagonalCoordinates Neighbor11 {
            get {
                return this + unit11;
            }
        }

        /// <summary>
        /// 六方向の隣接座標
        /// </summary>
        /// <value>六方向の隣接座標</value>
        public HexagonalCoordinates[] Neighbors {
            get {
                // The order 1, 3, 5, 7, 9, 11 matches the sequence from NeighborClokcs and the
                // Units array.
                return new HexagonalCoordinates[] { Neighbor01, Neighbor03, Neighbor05, Neighbor07, Neighbor09, Neighbor11 };
            }
        }

        /// <summary>
        /// 全方向の時刻
        /// </summary>
        /// <returns>時刻の列</returns>
        public static IEnumerable<int> NeighborClokcs()
        {
            // Built on the first call; every later call returns the same List instance.
            if (neighborClocks != null) {
                return neighborClocks;
            }

            neighborClocks = new List<int>();
            // Produces 1, 3, 5, 7, 9, 11.
            for (int clock = 1; clock < 12; clock += 2) {
                neighborClocks.Add(clock);
            }
            return neighborClocks;
        }
        private static List<int> neighborClocks = null;

        /// <summary>
        /// 原点
        /// </summary>
        /// <value>原点</value>
        public static HexagonalCoordinates Zero {
            get { return zero; }
        }

        /// <summary>
        /// 二点の地形上の距離
        /// </summary>
        /// <returns>地形上の距離</returns>
        /// <param name="c1">Classification one.</param>
        /// <param name="c2">Classification two.</param>
        public static int Distance(HexagonalCoordinates c1, HexagonalCoordinates c2)
        {
            int dx = Mathf.Abs(c1.x - c2.x);
            int dz = Mathf.Abs(c1.z - c2.z);

            // When dz ≥ dx, each step covers one z row and x catches up along the way; otherwise
            // the spare x is covered two per step. Examples: (0,0) to (4,0) gives 2, (0,0) to
            // (1,3) gives 3, and (0,0) to (3,1) gives 2.
            return dx < dz
                ? dz
                : (dx + dz) / 2;
        }

        /// <summary>
        /// 単位 01
        /// </summary>
        /// <value>単位 01</value>
        public static HexagonalCoordinates Unit01 {
            get { return unit01; }
        }

        /// <summary>
        /// 単位 03
        /// </summary>
        /// <value>単位 03</value>
        public static HexagonalCoordinates Unit03 {
            get { return unit03; }
        }

        /// <summary>
        /// 単位 05
        /// </summary>
        /// <value>単位 05</value>
        public static HexagonalCoordinates Unit05 {
            get { return unit05; }
        }

        /// <summary>
        /// 単位 07
        /// </summary>
        /// <value>単位 07</value>
        public static HexagonalCoordinates Unit07 {
            get { return unit07; }
        }

        /// <summary>
        /// 単位 09
        /// </summary>
        /// <value>単位 09</value>
        public static HexagonalCoordinates Unit09 {
            get { return unit09; }
        }

        /// <summary>
        /// 単位 11
        /// </summary>
        /// <value>単位 11</value>
        public static HexagonalCoordinates Unit11 {
            get { return unit11; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        /// <returns>単位</returns>
        /// <param name="clock">回転数</param>
        public static HexagonalCoordinates Unit(int clock)
        {
            // The clock is normalized into 0–11 first: -1 becomes 11, 13 becomes 1, and 15 becomes
            // 3.
            int c = clock % 12;

            if (c < 0) {
                c += 12;
            }

            switch (c) {
            case 1:
                return unit01;
            case 3:
                return unit03;
            case 5:
                return unit05;
            case 7:
                return unit07;
            case 9:
                return unit09;
            case 11:
                return unit11;
            default:
                // Even clocks land here, log an error, and return zero.
                Debug.LogError("unit hexagonal goordinate does not exist: " + clock);
                return zero;
            }
        }

        /// <summary>
        /// 単位
        /// </summary>
        /// <value>単位</value>
        public static HexagonalCoordinates[] Units {
            get {
                // Built once; every later call returns the same array instance.
                if (units != null) {
                    return units;
                }

                units = new HexagonalCoordinates[]{
                    unit01,
                    unit03,
                    unit05,
                    unit07,
                    unit09,
                    unit11
                };
                return units;
            }
        }
        private static HexagonalCoordinates[] units = null;

        /// <summary>
        /// World座標に近い、六角座標を返す
        /// </summary>
        /// <returns>World座標に近い、六角座標</returns>
        /// <param name="worldPosition">World座標</param>
        public static HexagonalCoordinates GetNearestCoordinates(Vector3 worldPosition)
        {
            // 縦十字及び横十字の周囲の座標を持ってくる
            int baseX = Mathf.FloorToInt(worldPosition.x);
            // Both candidates below come from the unit cell containing the point, found by
            // flooring x and z/√3.
            int baseZ = Mathf.FloorToInt(worldPosition.z / root3);
            // For a negative odd sum, C# % gives -1, which still selects the odd branch.
            bool evenFull = (baseX + baseZ) % 2 == 0;

            // In both branches the two candidates have an even x+z, so both are real cells.
            // Example: world (0.6,0,0.5) gives baseX 0 and baseZ 0 (even), so the candidates are
            // (0,0) and (1,1).
            HexagonalCoordinates c1 = evenFull
                ? new HexagonalCoordinates(baseX, baseZ)
                : new HexagonalCoordinates(baseX, baseZ + 1);
            HexagonalCoordinates c2 = evenFull
                ? new HexagonalCoordinates(baseX + 1, baseZ + 1)
                : new HexagonalCoordinates(baseX + 1, baseZ);

            // 最小距離判定
            Vector3 v1 = c1.WorldPosition - worldPosition;
            Vector3 v2 = c2.WorldPosition - worldPosition;
            // Continuing the example: squared distance 0.61 to (0,0) against about 1.68 to (1,1),
            // so (0,0) is returned.
            return v1.sqrMagnitude < v2.sqrMagnitude ? c1 : c2;
        }

        /// <summary>
        /// 中心(this)から見て座標(coordinates)が、い方向になるか
        /// 六方向でない場合は-1を返す
        /// </summary>
        /// <returns>中心から見た角度、六方向にない場合は-1</returns>
        /// <param name="coordinates">座標</param>
        public int GetNeighborDirection(HexagonalCoordinates coordinates)
        {
            // The difference is matched against the six unit offsets. The same cell, or any cell
            // more than one step away, gives -1.
            var diff = coordinates - this;

            if (diff.Equals(unit01)) {
                return 1;
            }

            if (diff.Equals(unit03)) {
                return 3;
            }

            if (diff.Equals(unit05)) {
                return 5;
            }

            if (diff.Equals(unit07)) {
                return 7;
            }

            if (diff.Equals(unit09)) {
                return 9;
            }

            if (diff.Equals(unit11)) {
                return 11;
            }

            return -1;
        }

        public static int ReverseClock(int clock)
        {
            // Example: 1 gives 7 and 9 gives 3. The fix-up makes negative inputs wrap: -9 gives -3
            // % 12 = -3, then 9.
            int reversed = (clock + 6) % 12;
            if (reversed < 0) {
                reversed += 12;
            }
            return reversed;
        }

        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hc">同じ型の値</param>
        public static HexagonalCoordinates operator + (HexagonalCoordinates hc)
        {
            // Unary plus returns a copy of its operand unchanged.
            return hc;
        }

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hc1">同じ型の値</param>
        /// <param name="hc2">同じ型の値</param>
        public static HexagonalCoordinates operator + (HexagonalCoordinates hc1, HexagonalCoordinates hc2)
        {
            return new HexagonalCoordinates(
                hc1.x + hc2.x,
                hc1.z + hc2.z
            );
        }

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hcs">同じ型の値の列</param>
        /// <param name="hc">同じ型の値</param>
        public static HexagonalCoordinates[] operator + (HexagonalCoordinates[] hcs, HexagonalCoordinates hc)
        {
            // Returns a new array and leaves hcs unchanged; an empty array gives an empty array.
            HexagonalCoordinates[] result = new HexagonalCoordinates[hcs.Length];
            for (int i = 0; i < hcs.Length; i++) {
                result[i] = hcs[i] + hc;
            }
            return result;
        }

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hc">同じ型の値</param>
        ///  <param name="hcs">同じ型の値の列</param>
        public static HexagonalCoordinates[] operator + (HexagonalCoordinates hc, HexagonalCoordinates[] hcs)
        {
            // Delegates to the array-first overload, so hc + hcs and hcs + hc give the same
            // result.
            return hcs + hc;
        }

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hcs">同じ型の値</param>
        /// <param name="hc">同じ型の値の列</param>
        public static List<HexagonalCoordinates> operator + (List<HexagonalCoordinates> hcs, HexagonalCoordinates hc)
        {
            List<HexagonalCoordinates> result = new List<HexagonalCoordinates>(hcs.Count);
            for (int i = 0; i < hcs.Count; i++) {
                result.Add(hcs[i] + hc);
            }
            return result;
        }

        /// <summary>
        /// 演算子 +
        /// </summary>
        /// <returns>二つの値を足し合した結果の値</returns>
        /// <param name="hc">同じ型の値の列</param>
        /// <param name="hcs">同じ型の値</param>
        public static List<HexagonalCoordinates> operator + (HexagonalCoordinates hc, List<HexagonalCoordinates> hcs)
        {
            // Delegates to the list-first overload; the result is a new list.
            return hcs + hc;
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hc">同じ型の値</param>
        public static HexagonalCoordinates operator - (HexagonalCoordinates hc)
        {
            return new HexagonalCoordinates(
                -hc.x,
                -hc.z
            );
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hc1">同じ型の値</param>
        /// <param name="hc2">同じ型の値</param>
        public static HexagonalCoordinates operator - (HexagonalCoordinates hc1, HexagonalCoordinates hc2)
        {
            return new HexagonalCoordinates(
                hc1.x - hc2.x,
                hc1.z - hc2.z
            );
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hcs">同じ型の値の列</param>
        /// <param name="hc">同じ型の値</param>
        public static HexagonalCoordinates[] operator - (HexagonalCoordinates[] hcs, HexagonalCoordinates hc)
        {
            HexagonalCoordinates[] result = new HexagonalCoordinates[hcs.Length];
            for (int i = 0; i < hcs.Length; i++) {
                result[i] = hcs[i] - hc;
            }
            return result;
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hc">同じ型の値</param>
        /// <param name="hcs">同じ型の値の列</param>
        public static HexagonalCoordinates[] operator - (HexagonalCoordinates hc, HexagonalCoordinates[] hcs)
        {
            HexagonalCoordinates[] result = new HexagonalCoordinates[hcs.Length];
            for (int i = 0; i < hcs.Length; i++) {
                // Each element is subtracted from hc, so the signs are the reverse of hcs - hc.
                result[i] = hc - hcs[i];
            }
            return result;
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hcs">同じ型の値</param>
        /// <param name="hc">同じ型の値の列</param>
        public static List<HexagonalCoordinates> operator - (List<HexagonalCoordinates> hcs, HexagonalCoordinates hc)
        {
            List<HexagonalCoordinates> result = new List<HexagonalCoordinates>(hcs.Count);
            for (int i = 0; i < hcs.Count; i++) {
                result.Add(hcs[i] - hc);
            }
            return result;
        }

        /// <summary>
        /// 演算子 -
        /// </summary>
        /// <returns>二つの値を引き合した結果の値</returns>
        /// <param name="hc">同じ型の値の列</param>
        /// <param name="hcs">同じ型の値</param>
        public static List<HexagonalCoordinates> operator - (HexagonalCoordinates hc, List<HexagonalCoordinates> hcs)
        {
            List<HexagonalCoordinates> result = new List<HexagonalCoordinates>(hcs.Count);
            for (int i = 0; i < hcs.Count; i++) {
                // Each element is subtracted from hc, the reverse of the list-first overload.
                result.Add(hc - hcs[i]);
            }
            return result;
        }


        /// <summary>
        /// 演算子 *
        /// </summary>
        /// <returns>二つの値の倍率倍の結果の値</returns>
        /// <param name="hc">同じ型の値の列</param>
        /// <param name="ratio">同じ型の値の列</param>
        public static HexagonalCoordinates operator * (HexagonalCoordinates hc, int ratio)
        {
            // Example: (1,-1) * 3 gives (3,-3).
            return new HexagonalCoordinates(
                hc.x * ratio,
                hc.z * ratio
            );
        }

        /// <summary>
        /// 演算子 /
        /// </summary>
        /// <returns>二つの値の商の結果の値</returns>
        /// <param name="hc">同じ型の値の列</param>
        /// <param name="denominator">同じ型の値の列</param>
        public static HexagonalCoordinates operator / (HexagonalCoordinates hc, int denominator)
        {
            // An inexact division is only logged, then truncated toward zero: (3,1)/2 logs and
            // gives (1,0). A zero denominator throws DivideByZeroException from the % check.
            if (hc.x % denominator != 0 || hc.z % denominator != 0) {
                Debug.LogError("can't just devide: " + hc.ToString());
            }

            return new HexagonalCoordinates(
                hc.x / denominator,
                hc.z / denominator
            );
        }
    }
}
