/*
 * Sends a click on an owned card list item to ClickScrollItem on the root's current state, passing
 * the item's Id.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine.EventSystems;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListScrollItemResoponder : OwnedCardScrollItemResponder<OwnedCardListScrollItem>
    {
        protected override void OnPointerClick(PointerEventData eventData)
        {
            OwnedCardListRoot.Instance.CurrentChild.ClickScrollItem(Id);
        }
    }
}
