/*
 * Storekeeper for the owned card list, binding its scroll view and item types.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListScrollStorekeeper : OwnedCardScrollStorekeeper<OwnedCardListScrollView, OwnedCardListScrollItem>
    {
    }
}
