/*
 * Gives the present box list its own scroll view type, adding nothing to AutoMoveScrollView.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.PresentBox
{
    public class PresentBoxScrollView : AutoMoveScrollView { }
}
