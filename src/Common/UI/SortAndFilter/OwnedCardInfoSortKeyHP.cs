/*
 * A sort key that orders owned cards by their HP stat, compared as plain ints.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyHP : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyHP() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoHP; } }

        public override string Name => "HP";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            int v1 = Convert(t1);
            int v2 = Convert(t2);

            // The result is the HP difference, so lower HP is smaller in normal order.
            // DefaultReverseOrder is true for this key.
            return v1 - v2;
        }

        private int Convert(OwnedCardInfo t)
        {
            return t.HP;
        }
    }
}
