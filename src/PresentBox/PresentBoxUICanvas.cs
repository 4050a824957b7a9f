/*
 * Canvas behaviour with a one-way prepared flag: after CompletePreparation runs, IsPrepared stays
 * true.
 */
using Belretec.Common.UI.UICanvas;

namespace Belretec.PresentBox {
    public class PresentBoxUICanvas : UICanvasBehaviour {
        private bool isPrepared;

        public bool IsPrepared { get { return isPrepared; } }

        public void CompletePreparation() {
            isPrepared = true;
        }
    }
}
