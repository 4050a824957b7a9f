/*
 * Bench slot builder that shows a whole card. GetBuilder instantiates the card under the given
 * parent, and InitBuilder builds it from the card id plus, for a defined slot, the owned card's
 * LimitBreak from OwnedCardsCache.
 */
using Belretec.Network.API.Models;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Cache;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class WholeOwnedCardBenchItemBuilder : WholeOwnedCardBenchItemBuilder<OwnedCardBenchItem>
    {
    }

    public class WholeOwnedCardBenchItemBuilder<TItem> : OwnedCardBenchItemBuilder<TItem, WholeCardBuilder>
        where TItem : OwnedCardBenchItem
    {
        protected override WholeCardBuilder GetBuilder(Transform parent)
        {
            return CardPartsInstantiater.WholeCard(parent);
        }

        protected override void InitBuilder(WholeCardBuilder builder, long cardId)
        {
            if (benchItem.IsDefined)
            {
                var respose = OwnedCardsCache.Instance.SafeGetById((long)benchItem.OwnedCardId);
                // If the cache has no entry, null is passed as the limit break value.
                builder.Build(cardId, respose.Map(o => o.LimitBreak).GetOrElse(null));
            }
            else
            {
                builder.Build(cardId);
            }
        }
    }
}
