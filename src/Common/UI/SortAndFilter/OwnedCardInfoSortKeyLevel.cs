/*
 * A sort key that orders owned cards by their Level value.
 */
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyLevel : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyLevel() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoLevel; } }

        public override string Name => "レベル";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            long v1 = Convert(t1);
            long v2 = Convert(t2);

            // Level is read as a long and the difference is cast to int, so higher levels compare
            // greater. DefaultReverseOrder is true here.
            return (int)(v1 - v2);
        }

        private long Convert(OwnedCardInfo t)
        {
            return t.Level;
        }
    }
}
