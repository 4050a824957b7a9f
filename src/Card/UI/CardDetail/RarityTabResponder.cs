/*
 * Rarity tab button that asks CardDetailRoot to show the card id given in Init. The click is
 * ignored when the tab may not open or when its card id is -1.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class RarityTabResponder : ButtonEventTrigger
    {
        private long cardId = 0;
        private bool canOpen = false;

        public void Init(long cardId, bool canOpen)
        {
            this.cardId = cardId;
            this.canOpen = canOpen;
            this.onClick.RemoveAllListeners();
            this.onClick.AddListener(this.OnPointerClick);
            // The enabled or disabled look from the base class is set here, on every Init.
            if (canOpen)
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }

        private void OnPointerClick()
        {
            if (!this.canOpen)
            {
                return;
            }

            // A card id of -1 means this rarity has no card, the same marker CardDetailBuilder
            // uses to hide a tab.
            if (this.cardId == -1L)
            {
                return;
            }
            CardDetailRoot.GetInstance(this.gameObject.scene).SetCardId(this.cardId, false);
        }
    }
}
