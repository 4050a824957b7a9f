/*
 * Draws an owned card bench item as a thumbnail card. GetBuilder creates the thumbnail under the
 * given parent. InitBuilder fills it from the cached owned card when possible and otherwise falls
 * back to the plain card id.
 */
using UnityEngine;
using UnityEngine.UI;
using Belretec.Card.UI;
using Belretec.Common.Cache;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Card.UI.Selection
{
    public class OwnedCardBenchItemBuilder : OwnedCardBenchItemBuilder<OwnedCardBenchItem>
    {
    }
    /// <summary>
    /// 所持カードBenchItemで使うビルダー
    /// </summary>
    public class OwnedCardBenchItemBuilder<TItem> : OwnedCardBenchItemBuilder<TItem, ThumbnailCardBuilder> where TItem : OwnedCardBenchItem
    {
        protected override ThumbnailCardBuilder GetBuilder(Transform parent)
        {
            return ThumbnailCardAssets.Instance.InstantiateThumbnailCard(parent);
        }

        protected override void InitBuilder(ThumbnailCardBuilder builder, long cardId)
        {
            // Prefers the full owned card data from the cache. An empty item, or a card missing
            // from the cache, shows only the card given by cardId.
            if(benchItem.IsDefined)
            {
                var card = OwnedCardsCache.Instance.SafeGetById(benchItem.OwnedCardId.Value);
                if(card.IsDefined)
                {
                    builder.SetThumbnailByOwnedCardInfo(card.Get());
                }
                else
                {
                    builder.SetThumbnailByCardId(cardId);
                }
            }
            else
            {
                builder.SetThumbnailByCardId(cardId);
            }
            // Build runs in every branch, after the thumbnail data is set.
            builder.Build();
        }
    }
}
