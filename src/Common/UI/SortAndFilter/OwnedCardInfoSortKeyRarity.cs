/*
 * A sort key that orders owned cards first by the sortingOrder of their current rarity. When those
 * tie, it orders them by the sortingOrder of their card's MaxRarityId, looked up in RarityStorage.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Elrezo;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeyRarity : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeyRarity() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoRarity; } }

        public override string Name => "レア";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            long v1 = ConvertCurrent(t1);
            long v2 = ConvertCurrent(t2);

            // Only a tie on current rarity falls through to the max-rarity comparison.
            if (v1 - v2 != 0)
            {
                return v1.CompareTo(v2);
            }

            long v3 = ConvertMax(t1);
            long v4 = ConvertMax(t2);

            return v3.CompareTo(v4);
        }


        /// <summary>
        /// 現在のレアリティを返します。
        /// </summary>
        private long ConvertCurrent(OwnedCardInfo t)
        {
            return t.RarityData.Map((rarity) => rarity.sortingOrder).GetOrElse(long.MaxValue);
        }


        /// <summary>
        /// マックス時のレアリティを返します。
        /// </summary>
        private long ConvertMax(OwnedCardInfo t)
        {
            // Each step can come up empty: the card data may be missing, or RarityStorage may hold
            // no rarity for MaxRarityId. Any gap yields long.MaxValue, just as a missing current
            // rarity does.
            return t.CardData
                .Map((card) => card.MaxRarityId)
                .FlatMap((rarityId) => RarityStorage.Instance.GetDataById(rarityId))
                .Map((rarity) => rarity.sortingOrder)
                .GetOrElse(long.MaxValue);
        }
    }
}
