/*
 * Shows an owned card inside a bench slot. When the slot's value changes, a defined slot looks up
 * the owned card in OwnedCardsCache and hands its card id to a card view that a subclass builds,
 * while an empty slot hides that view. Subclasses supply GetBuilder, which creates the view under
 * cardParent, and InitBuilder, which fills it. CardBuilder is created in Init or lazily in
 * ShowCard, and after that it is only switched active or inactive.
 */
using Belretec.Constants;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Common.UI;
using Belretec.Common.UI.PartsBuilder;
using Belretec.Common.Cache;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Card.UI.Selection
{
    public abstract class OwnedCardBenchItemBuilder<TItem, TBuilder> : SelectableBenchItemBuilder<TItem>
        where TItem : OwnedCardBenchItem
        where TBuilder : MonoBehaviour
    {
        public TBuilder CardBuilder { get; protected set; }

        [SerializeField] private Transform cardParent;

        protected override void Init()
        {
            // The builder is created before base.Init so that it already exists when the base
            // initialisation runs.
            if(CardBuilder == null)
            {
                CardBuilder = GetBuilder(cardParent);
            }

            base.Init();
        }

        protected abstract TBuilder GetBuilder(Transform parent);

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            if(benchItem.IsDefined)
            {
                var result = OwnedCardsCache.Instance.SafeGetById((long)benchItem.OwnedCardId);
                // On a cache miss neither ShowCard nor HideCard runs, so the card view keeps
                // whatever it showed before.
                if (result.IsDefined)
                {
                    ShowCard(result.Get());
                    InitBuilder(CardBuilder, result.Get().cardId);
                }
            }
            else
            {
                HideCard();
            }
        }

        protected virtual void ShowCard(OwnedCardInfo info)
        {                
            if (CardBuilder != null)
            {
                CardBuilder.gameObject.SetActive(true);
            }
            else
            {
                // This creates the builder on first show when Init did not create it; the new
                // builder is not explicitly activated here.
                CardBuilder = GetBuilder(cardParent);
            }
        }

        protected virtual void HideCard()
        {
            if (CardBuilder != null)
            {
                CardBuilder.gameObject.SetActive(false);
            }
        }

        protected abstract void InitBuilder(TBuilder builder, long cardId);
    }
}
