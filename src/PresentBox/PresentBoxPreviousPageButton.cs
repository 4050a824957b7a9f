/*
 * Page button that steps back one page, enabled only above page 1.
 */
namespace Belretec.PresentBox {
    public class PresentBoxPreviousPageButton : PresentBoxPageButton {
        protected override int PageVariation { get { return -1; } }
    }
}
