/*
 * Carries the cards for the evolution effect through a scene transition; CardEvolutionEffectRoot
 * replaces any null field with its own default.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Card.Effect.Evolution
{
    public class CardEvolutionEffectArgument
    {
        public OwnedCardInfo oldTarget;
        public OwnedCardInfo newTarget;
        public CardEvolutionEffectArgument(OwnedCardInfo oldTarget, OwnedCardInfo newTarget)
        {
            this.oldTarget = oldTarget;
            this.newTarget = newTarget;
        }

        /// <summary>
        /// Returns oldTarget's card id three times, as in [id, id, id], or an empty list when
        /// oldTarget is null. A new list is built on each read.
        /// </summary>
        public List<long> ConsumeCardIds
        {
            get
            {
                List<long> result = new List<long>();
                if (oldTarget != null)
                {
                    result.Add(oldTarget.cardId);
                    result.Add(oldTarget.cardId);
                    result.Add(oldTarget.cardId);
                }
                return result;
            }
        }
    }
}
