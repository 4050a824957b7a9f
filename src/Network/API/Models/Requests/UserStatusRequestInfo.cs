/*
 * Defines a request with no parameters, tied through its generic base to UserStatusResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("UserStatusRequestInfo")]
    public class UserStatusRequestInfo : RequestInfoBase<UserStatusResponseInfo>
    {
        public UserStatusRequestInfo()
        {
        }

        public override string ToString()
        {
            return "UserStatusRequestInfo ( )";
        }
    }
}
