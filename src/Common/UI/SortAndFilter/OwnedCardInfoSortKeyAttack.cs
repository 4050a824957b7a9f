/*
 * A sort key that orders owned cards by their Attack value, compared as plain ints.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyAttack : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyAttack() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoAttack; } }

        public override string Name => "攻撃力";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            int v1 = Convert(t1);
            int v2 = Convert(t2);

            // The difference is negative, zero or positive, so lower attack comes first in normal
            // order. This key declares DefaultReverseOrder true.
            return v1 - v2;
        }

        private int Convert(OwnedCardInfo t)
        {
            return t.Attack;
        }
    }
}
