/*
 * Holds a request's method, uri, body and headers. Send clears the previous outcome and runs
 * Transfer on the thread pool. Transfer sends through one client shared by all requests and copies
 * status, headers and body into a Response, or stores the thrown exception in error. In both cases
 * state becomes Done before OnFinish receives the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Elrezo.Http
{
    /// <summary>
    /// An HTTP request. Send starts the transfer on another thread; when it ends, response (or
    /// error, when no reply came) is set, state becomes Done and OnFinish is called.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Every request sends through this one instance, so its settings apply to all transfers.
        /// </summary>
        static readonly System.Net.Http.HttpClient transport = new System.Net.Http.HttpClient();

        public string method;
        public Uri uri;
        public byte[] bytes;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public Response response;
        public Exception error;
        public RequestState state = RequestState.Waiting;
        public Action<Request> OnFinish;

        public Request(string method, string uri, byte[] bytes)
        {
            this.method = method;
            this.uri = new Uri(uri, UriKind.RelativeOrAbsolute);
            this.bytes = bytes;
        }

        public void AddHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Starts the transfer; a request may be sent again, as a retry does.
        /// </summary>
        public void Send()
        {
            // Clearing the outcome before starting keeps a resent request from reporting the
            // previous attempt's response or error.
            state = RequestState.Reading;
            response = null;
            error = null;
            Task.Run(Transfer);
        }

        async Task Transfer()
        {
            try
            {
                var message = new HttpRequestMessage(new System.Net.Http.HttpMethod(method), uri);
                if (bytes != null)
                {
                    message.Content = new ByteArrayContent(bytes);
                }
                foreach (var header in headers)
                {
                    // Headers that the request collection rejects, such as Content-Type, are
                    // retried on the content headers, which exist only with a body; without a body
                    // such a header is dropped.
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var reply = await transport.SendAsync(message).ConfigureAwait(false))
                {
                    var res = new Response(this);
                    res.status = (int)reply.StatusCode;
                    // Response keys ignore case, so a content header with a message header's name
                    // overwrites it; several values join with commas.
                    foreach (var header in reply.Headers.Concat(reply.Content.Headers))
                    {
                        res.headers[header.Key] = string.Join(",", header.Value);
                    }
                    res.bytes = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    response = res;
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            // Reached on success and failure alike; OnFinish is read once into a local, so the
            // null check and the call use the same delegate.
            state = RequestState.Done;
            var onFinish = OnFinish;
            if (onFinish != null)
            {
                onFinish(this);
            }
        }
    }
}
