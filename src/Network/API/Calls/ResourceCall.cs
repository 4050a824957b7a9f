/*
 * Asks for version information on all resources for a platform kind, appended to the path: kind 1
 * gives "/api/resource/version_all/1".
 */
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Requests;
using Belretec.Network.API.Models.Responses;
namespace Belretec.Network.API.Calls
{
    public class ResourceCall
    {
        private BelretecClient client;
        public ResourceCall(BelretecClient client)
        {
            this.client = client;
        }
        public APIRequest<VersionAllResponseInfo> VersionAll(int platformKind)
        {
            return client.Get<VersionAllResponseInfo>("/api/resource/version_all/" + platformKind);
        }
    }
}
