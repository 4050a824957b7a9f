/*
 * Defines a request with no parameters, tied through its generic base to HistoriesResponseInfo, so
 * ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("HistoriesRequestInfo")]
    public class HistoriesRequestInfo : RequestInfoBase<HistoriesResponseInfo>
    {
        public HistoriesRequestInfo()
        {
        }

        public override string ToString()
        {
            return "HistoriesRequestInfo ( )";
        }
    }
}
