/*
 * A sort key that orders owned cards by speed, which the card data computes for the card's current
 * level.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeySpeed : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeySpeed() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoSpeed; } }

        public override string Name => "素早さ";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            int v1 = Convert(t1);
            int v2 = Convert(t2);

            return v1 - v2;
        }

        private int Convert(OwnedCardInfo t)
        {
            // Without card data the speed is -1, which is below any non-negative speed, so such
            // cards come first in normal order.
            return t.CardData.Map((card) => card.GetSpeed(t.Level)).GetOrElse(-1);
        }
    }
}
