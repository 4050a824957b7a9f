/*
 * Preview of the selected card that rebuilds from the selector root's events rather than from
 * direct calls. A selection change resets both gauges and rebuilds for the new card id, which may
 * be null. A quantity change looks up the experience per item for the item type and rebuilds with
 * the new quantity.
 */
using Belretec.Common.Cache;
using Belretec.Common.UI;
using Belretec.Network.API.Models;
using UnityEngine;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorSelectedCardBuilder : UseItemTargetCardBuilder
    {
        [SerializeField]
        private Gauge rpGauge;
        [SerializeField]
        private Gauge expGauge;

        protected override void AddListener()
        {
            CardSelectorUIRoot.Instance.OnSelectedCardChanged += OnSelectedCardChanged;
            CardSelectorUIRoot.Instance.OnUseQuantityChanged += OnUseQuanityChanged;
        }

        private void OnSelectedCardChanged(long? selectedOwnedCardId)
        {
            // Both gauges are reset with fixed values before Build, including when the new id is
            // null.
            rpGauge.SetCurrent(0, 1, 0);
            expGauge.SetCurrent(0, 1, 0);
            ownedCardId = selectedOwnedCardId;
            Build();
        }

        private void OnUseQuanityChanged(int itemType, int useQuantity)
        {
            // Recomputed on each quantity event, since the event also carries the item type.
            earnedExperiencePerItem = ItemParameterConsts.GetExperience(itemType);
            this.useQuantity = useQuantity;
            Build();
        }
    }
}
