/*
 * Immutable description of one captain in a battle, given by card id, color and experience, with a
 * comparer that orders captains by color alone.
 */
using System.Collections.Generic;
using Belretec.Common.Enum;

namespace Belretec.Battle
{
    public struct BattleCaptainInfo
    {
        public readonly long cardId;
        public readonly UnitColor color;
        public readonly long exp;

        public BattleCaptainInfo(long cardId, UnitColor color, long exp)
        {
            this.cardId = cardId;
            this.color = color;
            this.exp = exp;
        }

        public class BattleCaptainInfoComparer : IComparer<BattleCaptainInfo>
        {
            /// <summary>
            /// Compares color only, so captains of the same color compare equal whatever their
            /// cardId or exp.
            /// </summary>
            public int Compare(BattleCaptainInfo x, BattleCaptainInfo y)
            {
                return x.color.CompareTo(y.color);
            }
        }
    }
}
