/*
 * Carries the cards for the composition effect through a scene transition: the target before and
 * after composition, and the consumed cards. CardCompositionEffectRoot keeps its own default for
 * any field left null.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Card.Effect.Composition
{
    public class CardCompositionEffectArgument
    {
        public OwnedCardInfo newTarget;
        public OwnedCardInfo oldTarget;
        public List<OwnedCardInfo> consumes;

        private CardCompositionEffectArgument()
        {

        }
        public CardCompositionEffectArgument(
            OwnedCardInfo newTarget,
            OwnedCardInfo oldTarget,
            List<OwnedCardInfo> consumes)
        {
            this.newTarget = newTarget;
            this.oldTarget = oldTarget;
            this.consumes = consumes;
        }
    }
}
