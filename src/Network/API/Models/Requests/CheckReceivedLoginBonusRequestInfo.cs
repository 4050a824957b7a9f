/*
 * Defines a request with no parameters, tied through its generic base to
 * CheckReceivedLoginBonusResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("CheckReceivedLoginBonusRequestInfo")]
    public class CheckReceivedLoginBonusRequestInfo : RequestInfoBase<CheckReceivedLoginBonusResponseInfo>
    {
        public CheckReceivedLoginBonusRequestInfo()
        {
        }

        public override string ToString()
        {
            return "CheckReceivedLoginBonusRequestInfo ( )";
        }
    }
}
