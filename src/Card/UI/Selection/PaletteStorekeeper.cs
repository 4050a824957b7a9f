/*
 * Initialises palette items and, after the base setup, hands each one the SelectManager held by
 * the scroll view, which SelectUIPrefabRoot overwrites when it creates the main view.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class PaletteStorekeeper : PaletteStorekeeper<PaletteView, PaletteItem>
    {
    }

    public class PaletteStorekeeper<TView, TItem> : OwnedCardScrollStorekeeper<TView, TItem>
        where TView : PaletteView
        where TItem : PaletteItem
    {
        public override void SetItemParametersToInit(TItem item)
        {
            base.SetItemParametersToInit(item);
            item.SetSelectionManager(scrollView.selectionManager);
        }
    }
}
