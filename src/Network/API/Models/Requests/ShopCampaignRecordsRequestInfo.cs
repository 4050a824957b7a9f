/*
 * Defines a request with no parameters, tied through its generic base to
 * ShopCampaignRecordsResponseInfo, so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("ShopCampaignRecordsRequestInfo")]
    public class ShopCampaignRecordsRequestInfo : RequestInfoBase<ShopCampaignRecordsResponseInfo>
    {
        public ShopCampaignRecordsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "ShopCampaignRecordsRequestInfo ( )";
        }
    }
}
