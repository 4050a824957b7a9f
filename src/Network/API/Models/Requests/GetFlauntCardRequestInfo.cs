/*
 * Defines a request naming a user by userId, tied to GetFlauntCardResponseInfo. userId stays 0
 * when the empty constructor is used and nothing assigns it.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("GetFlauntCardRequestInfo")]
    public class GetFlauntCardRequestInfo : RequestInfoBase<GetFlauntCardResponseInfo>
    {
        public long userId;
        public GetFlauntCardRequestInfo() {}
        public GetFlauntCardRequestInfo(long userId)
        {
            this.userId = userId;
        }

        public override string ToString()
        {
            return "GetFlauntCardRequestInfo ( userId: " + userId + ")";
        }
    }
}
