/*
 * Defines a request with no parameters, tied through its generic base to AllDecksResponseInfo, so
 * ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("AllDecksRequestInfo")]
    public class AllDecksRequestInfo : RequestInfoBase<AllDecksResponseInfo>
    {
        public AllDecksRequestInfo()
        {
        }

        public override string ToString()
        {
            return "AllDecksRequestInfo ( )";
        }
    }
}
