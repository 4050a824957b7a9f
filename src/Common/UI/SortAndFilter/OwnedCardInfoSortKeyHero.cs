/*
 * A sort key that orders owned cards by the sortingOrder of their card data, with the lower value
 * first in normal order.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Elrezo;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyHero : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyHero() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoHero; } }

        public override string Name => "図鑑";

        protected override bool DefaultReverseOrder => false;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            long v1 = Convert(t1);
            long v2 = Convert(t2);

            return v1.CompareTo(v2);
        }

        private long Convert(OwnedCardInfo t)
        {
            // Cards without card data get long.MaxValue, which places them after cards that have
            // real sortingOrder values.
            return t.CardData.Map((card) => card.sortingOrder).GetOrElse(long.MaxValue);
        }
    }
}
