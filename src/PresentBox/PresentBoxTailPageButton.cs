/*
 * Page button that moves forward ten pages from the current page.
 */
namespace Belretec.PresentBox {
    public class PresentBoxTailPageButton : PresentBoxPageButton {
        protected override int PageVariation { get { return 10; } }
    }
}
