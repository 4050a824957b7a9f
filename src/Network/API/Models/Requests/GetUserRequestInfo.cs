/*
 * Defines a request carrying a user id, tied to GetUserResponseInfo. With the empty constructor
 * the id stays 0 until assigned.
 */
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("GetUserRequestInfo")]
    public class GetUserRequestInfo : RequestInfoBase<GetUserResponseInfo>
    {
        public long id;

        public GetUserRequestInfo() {}
        public GetUserRequestInfo(long id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return "GetUserRequestInfo ( id: " + id + ")";
        }
    }
}
