/*
 * Gives the present box list its own scroll item type, adding nothing to AutoMoveScrollItem.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.PresentBox
{
    public class PresentBoxScrollItem : AutoMoveScrollItem { }
}
