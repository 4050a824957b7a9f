/*
 * A sort key that orders owned cards by the reading name of the hero linked through their card
 * data, compared as strings.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyName : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyName() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoName; } }

        public override string Name => "名前";

        protected override bool DefaultReverseOrder => false;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            string v1 = Convert(t1);
            string v2 = Convert(t2);

            // string.Compare with two arguments uses the current culture's rules.
            return string.Compare(v1, v2);
        }

        private string Convert(OwnedCardInfo t)
        {
            // If the card data or its hero data is missing, the name is the empty string.
            return t.CardData.FlatMap((card)=>card.HeroData).Map((hero) => hero.readingName).GetOrElse(string.Empty);
        }
    }
}
