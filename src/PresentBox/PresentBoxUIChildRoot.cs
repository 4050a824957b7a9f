/*
 * Base click handler for the present box. Back returns to home through PlaneParentUIRoot in this
 * object's scene, while filter, group and receive clicks do nothing unless a state subclass
 * overrides them.
 */
using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.PresentBox {
    public class PresentBoxUIChildRoot : UIPrefabChildRoot {
        public override void ClickBackButton() {
            PlaneParentUIRoot.TransitionAndOpenHomeUI(gameObject.scene);
        }

        public virtual void ClickSelectFilterButton(SelectingPresentBoxCategory filter) {
            return;
        }

        public virtual void ClickSelectGroupButton(SelectingPresentBoxGroup group) {
            return;
        }

        public virtual void ClickGetPresentButton(long presentInfoId) {
            return;
        }

        public virtual void ClickGetPresentsOnPageButton() {
            return;
        }
    }
}
