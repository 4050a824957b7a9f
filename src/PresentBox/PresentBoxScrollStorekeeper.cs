/*
 * Binds the present box storekeeper to the general AutoMoveScrollView and AutoMoveScrollItem
 * types, adding no members.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.PresentBox
{
    public class PresentBoxScrollStorekeeper : AutoMoveScrollStorekeeper<AutoMoveScrollView, AutoMoveScrollItem> { }
}
