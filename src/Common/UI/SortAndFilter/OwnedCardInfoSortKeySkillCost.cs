/*
 * A sort key that orders owned cards by the cost of the main skill in their card data.
 */
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using System;
using Elrezo;

namespace Belretec.Common.UI.SortAndFilter
{
    public class OwnedCardInfoSortKeySkillCost : SortKey<OwnedCardInfo>
    {
        public OwnedCardInfoSortKeySkillCost() : base()
        {
        }

        public override SortKeyEnum Id { get { return SortKeyEnum.OwnedCardInfoSkillCost; } }

        public override string Name => "スキル\nコスト";

        protected override bool DefaultReverseOrder => true;

        protected override int CompareNormalOrder(OwnedCardInfo t1, OwnedCardInfo t2)
        {
            long v1 = Convert(t1);
            long v2 = Convert(t2);

            return (int)(v1 - v2);
        }

        private long Convert(OwnedCardInfo t)
        {
            // Missing card data or a missing main skill gives int.MaxValue, so such cards compare
            // greater than cards with lower costs. CompareNormalOrder casts the long difference to
            // int.
            return t.CardData.FlatMap((card) => card.MainSkillData).Map((mainSkill) => mainSkill.cost).GetOrElse(int.MaxValue);
        }
    }
}
