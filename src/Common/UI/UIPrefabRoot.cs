/*
 * Handles the back, close and home buttons for a StatePatternRoot by forwarding each click to the
 * child root of the current state, so each state's UIPrefabChildRoot decides what the button does.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.CloseButton;
using Belretec.Card.UI.HomeButton;

namespace Belretec.Common.UI
{
    public abstract class UIPrefabRoot<T, TChildRoot> : StatePatternRoot<T, TChildRoot>, IBackButtonOwner, ICloseButtonOwner, IHomeButtonOwner
        where T : UIPrefabRoot<T, TChildRoot>
        where TChildRoot : UIPrefabChildRoot
    {
        public virtual void ClickBackButton()
        {
            this.CurrentChild.ClickBackButton();
        }

        public virtual void ClickHomeButton()
        {
            this.CurrentChild.ClickHomeButton();
        }

        public virtual void ClickCloseButton()
        {
            this.CurrentChild.ClickCloseButton();
        }
    }
}
