/*
 * Sets up an OAuth client that stamps outgoing requests with identification headers. The base
 * OAuthClient gets the URL and consumer credentials. The ModifyRequest override adds the user id
 * given at construction, a fixed platform kind, the app version and two cached hashes of local
 * databases, plus the session key while logged in.
 */
using Elrezo.Http;
using Elrezo.Http.OAuth;
using Belretec.Common.Client;
using Belretec.Common.Resource;

namespace Belretec.Network.API {

    public class BelretecOAuthClient :  OAuthClient {
        private const string GT_USER_ID = "X-GT-USER-ID";
        private const string PLATFORM_KIND = "X-PLATFORM-KIND";
        private const string SESSION_KEY = "X-SESSION-KEY";
        private const string CLIENT_VERSION = "X-CLIENT-VERSION";
        private const string BUNDLE_SQLITE_HASH = "X-BUNDLE-SQLITE-HASH";
        private const string RESOURCE_SQLITE_HASH = "X-RESOURCE-SQLITE-HASH";

        /// <summary>
        /// Fixed at construction and sent unchanged in the user-id header, so a client built before
        /// the user id is known keeps sending the old value.
        /// </summary>
        private long userId;
        public BelretecOAuthClient(string url, long userId, string consumerKey, string consumerSecret) : base(url, "Belretec", "YOUR_APP_SECRET", consumerKey, consumerSecret){
            this.userId = userId;
        }
        protected override void ModifyRequest(Request req) {
            req.AddHeader(GT_USER_ID, userId.ToString());
            var platformKind = 2;
            req.AddHeader(PLATFORM_KIND, platformKind.ToString());
            req.AddHeader(CLIENT_VERSION, ApplicationUtil.GetAppVersion());
            // The bundle and resource hashes are looked up separately, under the "bundle" and
            // "resource" keys, and sent as two headers.
            req.AddHeader (BUNDLE_SQLITE_HASH, ResourceVersionUtility.GetLocalResourceHashCache ("bundle", false));
            req.AddHeader (RESOURCE_SQLITE_HASH, ResourceVersionUtility.GetLocalResourceHashCache ("resource", false));
            // The session header is added only while NetworkMaster reports a login. LoginData is
            // read only inside this check, so requests sent before login carry no session key.
            if (NetworkMaster.Instance.IsLogin) {
                req.AddHeader (SESSION_KEY, NetworkMaster.Instance.LoginData.SessionKey);
            }
        }
    }
}
