/*
 * Scroll view for the sale list, with behaviour inherited from AutoMoveScrollView.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Island
{
    public class TileSaleView : AutoMoveScrollView
    {
    }
}
