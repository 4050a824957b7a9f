/*
 * Carries the values for creating a user: the chosen user name and an int firstCaptain. The
 * constructor copies both in, and ToString prints them.
 */
using UnityEngine;

namespace Belretec.Network.API.Models
{
    [InfoType("CreateUserInfo")]
    public class CreateUserInfo : InfoBase
    {
        public string userName;
        public int firstCaptain;

        public CreateUserInfo() {}

        public CreateUserInfo(
            string userName,
            int firstCaptain
        ){
            this.userName = userName;
            this.firstCaptain = firstCaptain;

        }

        public override string ToString()
        {
            return "CreateUserInfo ( "
                + "userName: " + userName + ", "
                + "firstCaptain: " + firstCaptain + ")";
        }
    }
}
