/*
 * Defines a request with no parameters, tied through its generic base to UserResponseInfo, so
 * ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("UserRequestInfo")]
    public class UserRequestInfo : RequestInfoBase<UserResponseInfo>
    {
        public UserRequestInfo()
        {
        }

        public override string ToString()
        {
            return "UserRequestInfo ( )";
        }
    }
}
