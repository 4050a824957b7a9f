/*
 * Extends the composition effect argument with the screen the transition came from. The new
 * target, old target and consumed cards go straight to the base constructor, and each defaults to
 * null.
 */
using System.Collections.Generic;

using Belretec.Card.Effect.Composition;
using Belretec.Network.API.Models;

namespace Belretec.Card.UI.Composition
{
    public class CardCompositionUIArgument : CardCompositionEffectArgument
    {
        public TransitionFrom transitionFrom;

        public CardCompositionUIArgument (TransitionFrom transitionFrom, OwnedCardInfo newTarget = null, OwnedCardInfo oldTarget = null, List<OwnedCardInfo> consumes = null) : base (newTarget, oldTarget, consumes)
        {
            this.transitionFrom = transitionFrom;
        }
    }
}
