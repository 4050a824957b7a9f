/*
 * Palette scroll view holding the SelectManager that PaletteStorekeeper passes to each item.
 */
using Belretec.Common.UI.SavingScroll;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class PaletteView : OwnedCardScrollView
    {
        [SerializeField] public SelectManager selectionManager;
    }
}
