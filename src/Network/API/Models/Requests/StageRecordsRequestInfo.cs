/*
 * Defines a request with no parameters, tied through its generic base to StageRecordsResponseInfo,
 * so ToString prints only the class name.
 */
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("StageRecordsRequestInfo")]
    public class StageRecordsRequestInfo : RequestInfoBase<StageRecordsResponseInfo>
    {
        public StageRecordsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "StageRecordsRequestInfo ( )";
        }
    }
}
