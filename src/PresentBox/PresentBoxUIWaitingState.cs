/*
 * While waiting, back and home clicks do nothing; the other clicks keep the base no-op handlers.
 */
using Belretec.Common.UI;

namespace Belretec.PresentBox {
    public class PresentBoxUIWaitingState : PresentBoxUIChildRoot {
        public override void ClickBackButton() {

        }

        public override void ClickHomeButton() {

        }
    }
}
