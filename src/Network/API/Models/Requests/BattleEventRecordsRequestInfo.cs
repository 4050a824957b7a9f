/*
 * Defines a request with no parameters, tied through its generic base to
 * BattleEventRecordsResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("BattleEventRecordsRequestInfo")]
    public class BattleEventRecordsRequestInfo : RequestInfoBase<BattleEventRecordsResponseInfo>
    {
        public BattleEventRecordsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "BattleEventRecordsRequestInfo ( )";
        }
    }
}
