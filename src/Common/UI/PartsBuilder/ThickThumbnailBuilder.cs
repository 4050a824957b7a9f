/*
 * Wraps a thumbnail card instantiated from ThumbnailCardAssets under cardParent the first time
 * CardBuilder is read, and reuses it afterwards. Each Build variant first sets the thumbnail's
 * source and then calls the inner Build. The source can be a card id, an owned card info or an
 * owned card id.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Network.API.Models;

namespace Belretec.Common.UI.PartsBuilder
{
    public class ThickThumbnailBuilder: BuilderBase<long>
    {
        [SerializeField]
        private Transform cardParent;
        private ThumbnailCardBuilder cardBuilder;

        private ThumbnailCardBuilder CardBuilder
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
            CardBuilder.SetThumbnailByCardId(cardId);
            CardBuilder.Build();
        }

        public void Build(OwnedCardInfo info)
        {
            CardBuilder.SetThumbnailByOwnedCardInfo(info);
            CardBuilder.Build();
        }

        public void BuildByOwnedCardId(long ownedCardId)
        {
            CardBuilder.SetThumbnailByOwnedCardId(ownedCardId);
            CardBuilder.Build();
        }

        protected ThumbnailCardBuilder CreateCardBuilder(Transform parentTransform)
        {
            return ThumbnailCardAssets.Instance.InstantiateThumbnailCard(parentTransform);
        }

         /// <summary>
         /// The base release runs first. Reading CardBuilder here creates the inner thumbnail if
         /// nothing has been built yet.
         /// </summary>
         public override void ReleaseResources()
        {
            base.ReleaseResources();
            CardBuilder.ReleaseResources();
        }

        /// <summary>
        /// Reads the field directly, so it does not create the inner thumbnail.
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
