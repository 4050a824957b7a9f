/*
 * Binds the shared auto-move scroll storekeeper to TileSaleView and TileSaleItem.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Island
{
    public class TileSaleStorekeeper : AutoMoveScrollStorekeeper<TileSaleView, TileSaleItem>
    {
    }
}
