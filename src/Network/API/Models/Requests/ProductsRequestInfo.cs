/*
 * Defines a request with no parameters, tied through its generic base to ProductsResponseInfo, so
 * ToString prints only the class name.
 */
using UnityEngine;
using Elrezo;
using Elrezo.Extensions;
using Belretec.Network.API.Models.Responses;


namespace Belretec.Network.API.Models.Requests
{
    [InfoType("ProductsRequestInfo")]
    public class ProductsRequestInfo : RequestInfoBase<ProductsResponseInfo>
    {
        public ProductsRequestInfo()
        {
        }

        public override string ToString()
        {
            return "ProductsRequestInfo ( )";
        }
    }
}
