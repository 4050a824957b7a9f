/*
 * Defines a request with no parameters, tied through its generic base to EncyclopediaResponseInfo,
 * so ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("EncyclopediaRequestInfo")]
    public class EncyclopediaRequestInfo : RequestInfoBase<EncyclopediaResponseInfo>
    {
        public EncyclopediaRequestInfo()
        {
        }

        public override string ToString()
        {
            return "EncyclopediaRequestInfo ( )";
        }
    }
}
