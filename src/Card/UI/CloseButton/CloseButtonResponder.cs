/*
 * Passes a pointer click on the close button to the owner set through Init. Clicks that arrive
 * before Init, or while the owner is null, do nothing.
 */
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.CloseButton
{
    public class CloseButtonResponder :  CardButtonResponder<CloseButtonBuilder>
    {
        private ICloseButtonOwner owner;

        public void Init(ICloseButtonOwner owner)
        {
            this.owner = owner;
        }

        protected override void OnPointerClick(PointerEventData eventData)
        {
            if (owner != null)
            {
                owner.ClickCloseButton();
            }
        }
    }
}
