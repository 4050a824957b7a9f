/*
 * Tab button that sets CardDetailRoot's current mode to the mode given in Init when clicked.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;
using UnityEngine;

namespace Belretec.Card.UI.CardDetail
{
    public class DetailModeTabResponder : ButtonEventTrigger
    {
        private DetailMode mode = DetailMode.Unselected;

        public void Init(DetailMode mode)
        {
            this.mode = mode;
            // Clearing listeners first keeps a repeated Init from registering the click handler
            // twice.
            this.onClick.RemoveAllListeners();
            this.onClick.AddListener(this.OnPointerClick);
        }

        private void OnPointerClick()
        {
            CardDetailRoot.GetInstance(this.gameObject.scene).CurrentMode = this.mode;
        }
    }
}
