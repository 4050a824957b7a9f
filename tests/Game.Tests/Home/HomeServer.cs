using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Belretec.Network;
using Belretec.Network.API;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using UnityEngine;

namespace Game.Tests.Home
{
    /// <summary>
    /// The server's side for the home screens: answers each path with the entry the test gives and
    /// keeps the paths asked, as the logged-in user's client of NetworkMaster. Disposing it logs
    /// the user out and deletes the stored account.
    /// </summary>
    internal class HomeServer : AbstractHttpClient, System.IDisposable
    {
        public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        public readonly List<string> Asked = new List<string>();

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
        {
            Asked.Add(path);
            var body = NetworkMaster.Instance.Jsonizer.ToJson(new Dictionary<string, object> { { "resultCode", 1 }, { "entry", Answers[path] } });
            return FutureFactory.Success(new Response(new Request(method.ToString(), path, data)) { bytes = Encoding.UTF8.GetBytes(body) });
        }

        /// <summary>
        /// A fresh NetworkMaster (no managers yet) for the given user, talking to a new server.
        /// </summary>
        public static HomeServer LogIn(long userId)
        {
            EngineScenes.LoadSingletons();
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.DeleteAccessToken();
            NetworkMaster.Instance.SetAccessToken(userId, "user" + userId, "key", "secret");
            var server = new HomeServer();
            typeof(NetworkMaster).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(NetworkMaster.Instance, new BelretecClient(server, NetworkMaster.Instance.Jsonizer));
            return server;
        }

        public void Dispose()
        {
            NetworkMaster.Instance.DeleteAccessToken();
        }

        /// <summary>
        /// Plays frames until the condition holds (at most 200).
        /// </summary>
        public static void RunUntil(System.Func<bool> condition)
        {
            for (var frame = 0; frame < 200 && !condition(); frame++)
            {
                PlayerLoopRunner.RunFrame();
            }
        }
    }
}
