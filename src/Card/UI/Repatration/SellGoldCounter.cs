/*
 * Shows the total sale price of the selected cards. Start refreshes the owned cards cache and
 * waits until a SelectionCollector is assigned. It then subscribes to selection changes and
 * computes the total once. Each recount adds the rarity sale price of every selected id found in
 * the cache, skipping cards that are not cached or have no rarity data.
 */
using System.Collections;
using System.Collections.Generic;
using Belretec.Card.UI.Selection;
using Belretec.Common.Cache;
using Belretec.Network.API.Models.Responses;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;


namespace Belretec.Card.UI.Repatration
{
    [UsedImplicitly]
    public class SellGoldCounter : MonoBehaviour
    {
        [SerializeField] private Text countText;

        public SelectionCollector collector;

        private IEnumerator Start()
        {
            // The cache is refreshed before the first sum, so selected ids resolve to current card
            // data.
            yield return StartCoroutine(OwnedCardsCache.Instance.UpdateCache(null));

            // Checked once per frame, because collector may be assigned after this component
            // starts.
            while (collector == null)
            {
                yield return null;
            }

            collector.onSelectionChanged += OnSelectionChanged;

            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            var goldCount = 0;
            var list = collector.GetSelectionList().FindAll(item => item != -1);
            foreach (var item in list)
            {
                // Each selected id is looked up on its own; two selected cards priced 100 and 250
                // give a total of 350.
                var ownedCard = OwnedCardsCache.Instance.SafeGetById(item);
                if (ownedCard.IsEmpty)
                {
                    continue;
                }

                var salePrice = ownedCard.Get().RarityData;
                if (salePrice.IsEmpty)
                {
                    continue;
                }

                goldCount += salePrice.Get().salePrice;
            }

            // Formats with thousands separators; 12345 is shown as 12,345.
            this.countText.text = "{0:#,0}".Fmt(goldCount);
        }

        private void OnDestroy()
        {
            collector.onSelectionChanged -= OnSelectionChanged;
        }
    }
}
