/*
 * Gives the present box list its own responder type, adding nothing to
 * AutoMoveScrollItemResponder.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.PresentBox
{
    public class PresentBoxScrollItemResponder : AutoMoveScrollItemResponder<PresentBoxScrollItem> { }
}
