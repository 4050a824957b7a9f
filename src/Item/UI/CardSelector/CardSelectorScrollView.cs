/*
 * Scroll view of owned cards that carries a filter deciding which cards can be chosen. Setting the
 * filter to null restores an accept-all filter, so readers such as the storekeeper always get a
 * callable delegate.
 */
using Belretec.Common.UI.SavingScroll;
using System;

namespace Belretec.Item.UI.CardSelector
{
    public class CardSelectorScrollView : OwnedCardScrollView
    {
        private Func<long, bool> avalableFilter = (id) => true;
        public Func<long, bool> AvalableFilter
        {
            set
            {
                if (value == null) avalableFilter = (id) => true;
                else avalableFilter = value;
            }
            get => avalableFilter;
        }
    }
}
