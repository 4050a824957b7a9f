/*
 * Hands each scroll item the view's availability filter after the base setup, so item builders can
 * gray out cards that cannot be chosen.
 */
using Belretec.Common.UI.SavingScroll;
using Belretec.Network.API.Models.Responses;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorScrollStorekeeper : OwnedCardScrollStorekeeper<CardSelectorScrollView, CardSelectorScrollItem>
    {

        public override void SetItemParametersToInit(CardSelectorScrollItem item)
        {
            base.SetItemParametersToInit(item);
            item.IsSelectable = scrollView.AvalableFilter;
        }
    }
}
