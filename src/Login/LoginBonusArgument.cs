using Belretec.Network.API.Models.Responses;

namespace Belretec.Login
{
    /// <summary>
    /// The bonus just received, handed to the login bonus screen.
    /// </summary>
    public class LoginBonusArgument
    {
        public readonly ReceiveLoginBonusResponseInfo info;

        public LoginBonusArgument(ReceiveLoginBonusResponseInfo info)
        {
            this.info = info;
        }
    }
}
