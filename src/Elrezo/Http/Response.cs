using System;
using System.Collections.Generic;
using System.Text;

namespace Elrezo.Http
{
    /// <summary>
    /// A reply: status, headers and body. The status is 200 until the transfer sets another.
    /// </summary>
    public class Response
    {
        public Request request;
        public int status = 200;
        public byte[] bytes;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Response(Request request)
        {
            this.request = request;
        }

        /// <summary>
        /// The body as UTF-8 text; empty when there is no body.
        /// </summary>
        public string Text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>
        /// The header's value, or null when the reply has no such header.
        /// </summary>
        public string GetHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : null;
        }

        public override string ToString()
        {
            return "Response(" + status + ", " + Text + ")";
        }
    }
}
