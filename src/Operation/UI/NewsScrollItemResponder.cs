/*
 * Binds the generic scroll-item responder to NewsScrollItem, adding nothing.
 */
using Belretec.Common.UI.SavingScroll;

namespace Belretec.Operation.UI
{
    public class NewsScrollItemResponder : ScrollItemResponder<NewsScrollItem>
    {
    }
}
