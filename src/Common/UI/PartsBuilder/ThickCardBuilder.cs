/*
 * Wraps a card image builder that a subclass creates under cardParent, and forwards builds,
 * release and loading state to it. The ImageBuilder property creates the inner builder on first
 * access and returns the same instance afterwards.
 */
using UnityEngine;
using Belretec.Card.UI;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.PartsBuilder
{
    public abstract class ThickCardBuilder: BuilderBase<long>
    {
        [SerializeField]
        private Transform cardParent;
        private CardImageBuilder imageBuilder;

        private CardImageBuilder ImageBuilder
        {
            get
            {
                if ( imageBuilder != null )
                {
                    return imageBuilder;
                }
                imageBuilder = CreateCardImageBuilder(cardParent);
                return imageBuilder;
            }
        }

        public override void Build(long cardId)
        {
            ImageBuilder.Build(cardId);
        }

        public void Build(long cardId, long? limitBreak)
        {
            ImageBuilder.Build(cardId, limitBreak);
        }

        protected abstract CardImageBuilder CreateCardImageBuilder(Transform parentTransform);

         /// <summary>
         /// Going through the property means that releasing before any build still creates the
         /// inner builder.
         /// </summary>
         public override void ReleaseResources()
        {
            base.ReleaseResources();
            ImageBuilder.ReleaseResources();
        }

        /// <summary>
        /// Reads the field directly, so it never creates the inner builder.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return imageBuilder.IsLoading;
            }
        }
    }
}
