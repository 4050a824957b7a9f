using System.Collections.Generic;
using Elrezo.Concurrent;

namespace Elrezo.Http
{
    /// <summary>
    /// http通信クラス。
    /// </summary>
    public interface HttpClient
    {

        /// <summary>
        /// get通信のメソッド。
        /// </summary>
        Future<Response> Get(string path);

        /// <see cref="Get(string)"/>
        Future<Response> Get(string path, params string[] getParams);

        /// <see cref="Get(string)"/>
        Future<Response> Get(string path, Dictionary<string, string> headers, Dictionary<string, string> getParams);

        /// <see cref="Get(string)"/>
        Future<Response> Post(string path);

        /// <see cref="Get(string)"/>
        Future<Response> Post(string path, byte[] body);

        /// <see cref="Get(string)"/>
        Future<Response> Post(string path, Dictionary<string, string> headers, byte[] body);

        /// <see cref="Get(string)"/>
        Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] body);
    }
}
