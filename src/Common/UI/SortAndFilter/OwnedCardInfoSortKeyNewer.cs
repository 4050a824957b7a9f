/*
 * A sort key that orders owned cards by id. The long difference is cast to int, so a larger id
 * compares greater, and DefaultReverseOrder is true.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyNewer : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyNewer() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoNewer; } }

        public override string Name => "新着";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            return (int)(t1.id - t2.id);
        }
    }
}
