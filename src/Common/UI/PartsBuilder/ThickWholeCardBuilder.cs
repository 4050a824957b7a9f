/*
 * Wraps a WholeCardBuilder made by CardPartsInstantiater under cardParent on first access, then
 * forwards card builds, release and loading state to it.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ThickWholeCardBuilder: BuilderBase<long>
    {
        [SerializeField]
        private Transform cardParent;
        private WholeCardBuilder cardBuilder;

        private WholeCardBuilder CardBuilder
        {
            get
            {
                if ( cardBuilder != null )
                {
                    return cardBuilder;
                }
                cardBuilder = CreateCardBuilder(cardParent);
                return cardBuilder;
            }
        }

        public override void Build(long cardId)
        {
            CardBuilder.Build(cardId);
        }

        public void Build(long cardId, long? limitBreak)
        {
            CardBuilder.Build(cardId, limitBreak);
        }

        /// <summary>
        /// Owned cards pass their cardId and LimitBreak. A positive LimitBreak makes
        /// WholeCardBuilder show its limit-break mark.
        /// </summary>
        public void Build(OwnedCardInfo info)
        {
            CardBuilder.Build(info.cardId, info.LimitBreak);
        }

        /// <summary>
        /// Reading CardBuilder here creates the whole card if nothing has been built yet.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            CardBuilder.ReleaseResources();
        }

        protected WholeCardBuilder CreateCardBuilder(Transform parentTransform)
        {
            return CardPartsInstantiater.WholeCard(parentTransform);
        }

        /// <summary>
        /// Reads the field directly, so it does not create the whole card.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return cardBuilder.IsLoading;
            }
        }
    }
}
