using Belretec.Home;

namespace Belretec.Login
{
    /// <summary>
    /// Screen settings for the login bonus, opened as PlaneUIName.LoginBonus.
    /// </summary>
    public class LoginBonusUIParameter : PlaneUIParameter
    {
        protected override string UIPath => "Prefabs/Login/LoginBonusUI";
        public override bool ShowsUserStatusUI => false;
    }
}
