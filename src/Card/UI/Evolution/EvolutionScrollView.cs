/*
 * Evolution-screen variant of the owned card scroll view, with no added behavior.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Card.UI.Evolution
{
    public class EvolutionScrollView : OwnedCardScrollView
    {
    }
}
