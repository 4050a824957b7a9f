using UnityEngine;

namespace Belretec.Battle
{
    public static class NumericExtensions
    {
        /// <summary>
        /// 0 when a and b differ by no more than tolerance; otherwise -1 when a is the smaller and
        /// 1 when it is the larger.
        /// </summary>
        public static int CompareWithTolerance(this float a, float b, float tolerance)
        {
            if (Mathf.Abs(a - b) <= tolerance)
                return 0;
            return a < b ? -1 : 1;
        }
    }
}
