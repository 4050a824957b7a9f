/*
 * Palette scroll item that carries the SelectManager its builder and responder consult;
 * PaletteStorekeeper assigns it through SetSelectionManager while initialising the item.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class PaletteItem : OwnedCardScrollItem
    {
        public SelectManager SelectionManager { get; protected set; }

        public void SetSelectionManager(SelectManager selectionManager)
        {
            this.SelectionManager = selectionManager;
        }
    }
}
