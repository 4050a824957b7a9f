/*
 * Send builds a Request at the base URL plus the path, copies the caller's headers and lets
 * ModifyRequest adjust it. It then adds an Authorization header computed from the request as it
 * stands, starts the transfer and returns a future that the request's OnFinish completes.
 * Authorization is public and takes the nonce and timestamp as arguments, so a fixed request,
 * nonce and timestamp always give the same header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

namespace Elrezo.Http.OAuth
{
    /// <summary>
    /// Sends each request to the base URL plus the path, signed with OAuth 1.0 (HMAC-SHA1): the
    /// application's key and secret are the consumer, the user's key and secret the token. A
    /// subclass adds its own headers in ModifyRequest. The future fails when no reply comes.
    /// </summary>
    public class OAuthClient : AbstractHttpClient
    {
        readonly string baseUrl;
        readonly string appKey;
        readonly string appSecret;
        /// <summary>
        /// Sent as oauth_token only when non-empty; consumerSecret is the second half of the
        /// signing key, and a null value counts as empty.
        /// </summary>
        readonly string consumerKey;
        readonly string consumerSecret;

        public OAuthClient(string baseUrl, string appKey, string appSecret, string consumerKey, string consumerSecret)
        {
            // Dropping trailing slashes keeps a single slash when a path starting with '/' is
            // appended, e.g. base api/ and path /v1 give api/v1.
            this.baseUrl = baseUrl.TrimEnd('/');
            this.appKey = appKey;
            this.appSecret = appSecret;
            this.consumerKey = consumerKey;
            this.consumerSecret = consumerSecret;
        }

        protected virtual void ModifyRequest(Request req)
        {
        }

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] body)
        {
            var req = new Request(method.ToString(), baseUrl + path, body);
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    req.AddHeader(header.Key, header.Value);
                }
            }
            // Runs before signing, so any change it makes to the uri's query is covered by the
            // signature.
            ModifyRequest(req);
            // The timestamp is Unix seconds as decimal text, and the nonce is a fresh GUID as 32
            // hex digits.
            req.AddHeader("Authorization", Authorization(req, Nonce(), DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()));

            var future = FutureFactory.NewFuture<Response>();
            // Any reply, whatever its status code, completes the future with the response; only a
            // transfer that got no reply fails it with the stored exception. This runs on the
            // thread that finished the transfer.
            req.OnFinish = r => {
                if (r.response != null)
                {
                    future.SetResult(r.response);
                }
                else
                {
                    future.SetError(r.error);
                }
            };
            req.Send();
            return future;
        }

        static string Nonce()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The OAuth header for the request, with its signature over the method, the URL and the
        /// query and oauth parameters.
        /// </summary>
        public string Authorization(Request req, string nonce, string timestamp)
        {
            // Ordinal sorting fixes the order of the header's parameters. oauth_signature is added
            // to this dictionary only after signing, so it appears in the header but is not part
            // of the signed parameters.
            var oauth = new SortedDictionary<string, string>(StringComparer.Ordinal);
            oauth["oauth_consumer_key"] = appKey;
            oauth["oauth_nonce"] = nonce;
            oauth["oauth_signature_method"] = "HMAC-SHA1";
            oauth["oauth_timestamp"] = timestamp;
            oauth["oauth_version"] = "1.0";
            if (!string.IsNullOrEmpty(consumerKey))
            {
                oauth["oauth_token"] = consumerKey;
            }

            var uri = req.uri;
            var parameters = new List<KeyValuePair<string, string>>(oauth);
            if (!string.IsNullOrEmpty(uri.Query))
            {
                // Query pairs are unescaped here and escaped again below, so each is encoded
                // exactly once; a pair without '=' is a name with an empty value, e.g. ?a&b=2
                // gives (a, empty) and (b, 2).
                foreach (var pair in uri.Query.TrimStart('?').Split('&').Where(p => p.Length > 0))
                {
                    var i = pair.IndexOf('=');
                    var name = Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i));
                    var value = i < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(i + 1));
                    parameters.Add(new KeyValuePair<string, string>(name, value));
                }
            }
            // Sorting on encoded names and then encoded values keeps repeated names in a fixed
            // order: b=2, a=1 and a=0 join as a=0&a=1&b=2.
            var normalized = string.Join("&", parameters
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            // GetLeftPart keeps scheme, host, port and path and drops the query; it throws for a
            // relative uri, so the base URL must make the uri absolute.
            var baseUri = uri.GetLeftPart(UriPartial.Path);
            var signatureBase = req.method.ToUpperInvariant() + "&" + Encode(baseUri) + "&" + Encode(normalized);
            // With no consumerSecret the key ends in '&', e.g. app secret s gives s&.
            var key = Encode(appSecret) + "&" + Encode(consumerSecret ?? string.Empty);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase)));
            }
            return "OAuth " + string.Join(", ", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
        }

        static string Encode(string s)
        {
            return Uri.EscapeDataString(s ?? string.Empty);
        }
    }
}
