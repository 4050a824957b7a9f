/*
 * Defines a request carrying a userId, tied to OtherUsersOwnedTilesResponseInfo. Unlike the
 * field-less OwnedTilesRequestInfo, it needs that id set, and the empty constructor leaves it at
 * 0.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("OtherUsersOwnedTilesRequestInfo")]
    public class OtherUsersOwnedTilesRequestInfo : RequestInfoBase<OtherUsersOwnedTilesResponseInfo>
    {
        public long     userId;

        public OtherUsersOwnedTilesRequestInfo()
        {
        }

        public OtherUsersOwnedTilesRequestInfo(long     userId)
        {
            this.userId = userId;
        }

        public override string ToString()
        {
            return "OtherUsersOwnedTilesRequestInfo ( " +
                       "userId: " + this.userId + ")";
        }
    }
}
