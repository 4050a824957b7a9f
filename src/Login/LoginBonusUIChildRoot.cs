using Belretec.Common.UI;

namespace Belretec.Login
{
    /// <summary>
    /// The login bonus screen's buttons all go on to the home entrance.
    /// </summary>
    public class LoginBonusUIChildRoot : UIPrefabChildRoot
    {
        public override void ClickBackButton()
        {
            GetComponent<LoginBonusUIRoot>().GoToHomeEntrance();
        }

        public override void ClickHomeButton()
        {
            GetComponent<LoginBonusUIRoot>().GoToHomeEntrance();
        }

        public override void ClickCloseButton()
        {
            GetComponent<LoginBonusUIRoot>().GoToHomeEntrance();
        }
    }
}
