/*
 * Scroll view type for the owned card list, with no members of its own.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.OwnedCardList
{
    public class OwnedCardListScrollView : OwnedCardScrollView
    {
    }
}
