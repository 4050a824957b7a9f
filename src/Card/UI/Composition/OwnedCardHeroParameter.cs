/*
 * Records an owned card's hero id and card version id from its card data at construction.
 * OwnedCardHeroParameterComparer treats two of these as equal when both ids match.
 */
using Elrezo;
using UnityEngine;

using Belretec.Network.API.Models;
using Belretec.Common.Storage;

namespace Belretec.Card.UI.Composition
{
    public class OwnedCardHeroParameter
    {
        public OwnedCardHeroParameter (OwnedCardInfo info)
        {
            // Without card data, both ids fall back to -1, so every such card compares equal to
            // the others.
            HeroId = info.CardData.Map<long>(card => { return card.heroId; }).GetOrElse(-1);
            CardVersionId = info.CardData.Map<long>(card => { return card.cardVersionId; }).GetOrElse(-1);
        }

        public long HeroId { get; private set; }
        public long CardVersionId { get; private set; }

        public override string ToString ()
        {
            return string.Format ("[OwnedCardHeroParameter: HeroId={0}, CardVersionId={1}]", HeroId, CardVersionId);
        }
    }
}
