using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;
using Bright.Networking.Http;
using Bright.Serialization;


namespace Belretec.Network.API.Models.Requests
{
    /// <summary>
    /// Fetches stage records; no parameters.
    /// </summary>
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
