/*
 * Turns every GET and POST overload into one call to the abstract Send, so a subclass implements
 * the transfer once. GET overloads build the query through StringUtil.MakeUrl and send no body,
 * while POST overloads pass the path unchanged with optional headers and body.
 */
using System.Collections.Generic;
using Elrezo.Concurrent;
using Elrezo.Util;

namespace Elrezo.Http
{
    /// <summary>
    /// HttpClient whose every call goes through Send, which a subclass supplies.
    /// </summary>
    public abstract class AbstractHttpClient : HttpClient
    {
        public Future<Response> Get(string path)
        {
            return Send(HttpMethod.GET, path, null, null);
        }

        public Future<Response> Get(string path, params string[] getParams)
        {
            return Send(HttpMethod.GET, StringUtil.MakeUrl(path, getParams), null, null);
        }

        public Future<Response> Get(string path, Dictionary<string, string> headers, Dictionary<string, string> getParams)
        {
            return Send(HttpMethod.GET, StringUtil.MakeUrl(path, getParams), headers, null);
        }

        public Future<Response> Post(string path)
        {
            return Send(HttpMethod.POST, path, null, null);
        }

        public Future<Response> Post(string path, byte[] body)
        {
            return Send(HttpMethod.POST, path, null, body);
        }

        public Future<Response> Post(string path, Dictionary<string, string> headers, byte[] body)
        {
            return Send(HttpMethod.POST, path, headers, body);
        }

        /// <summary>
        /// A null headers or body argument means none; OAuthClient's implementation returns a
        /// future that completes when the transfer ends.
        /// </summary>
        public abstract Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] body);
    }
}
