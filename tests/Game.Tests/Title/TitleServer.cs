using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Belretec.Network;
using Belretec.Network.API;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Game.Tests.Home;
using UnityEngine;

namespace Game.Tests.Title
{
    /// <summary>
    /// The server as the title sees it: each route answers with the entry a test gives, wrapped
    /// as the server wraps it. NetworkMaster's client and its auth-free managers are pointed at
    /// it, as the offline mode points them at the offline client.
    /// </summary>
    internal class TitleServer : AbstractHttpClient
    {
        private readonly Dictionary<string, string> entries;

        public readonly List<string> Asked = new List<string>();

        private TitleServer(Dictionary<string, string> entries)
        {
            this.entries = entries;
        }

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
        {
            Asked.Add(path);
            var entry = entries.First(route => path.StartsWith(route.Key)).Value;
            var body = "{\"resultCode\":1,\"entry\":" + entry + "}";
            return FutureFactory.Success(new Response(new Request(method.ToString(), path, data)) { bytes = Encoding.UTF8.GetBytes(body) });
        }

        /// <summary>
        /// Loads the singletons' scene and starts NetworkMaster as on a first start (no stored
        /// account), on this server.
        /// </summary>
        public static TitleServer Start(Dictionary<string, string> entries)
        {
            EngineScenes.LoadSingletons();
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.DeleteAccessToken();
            var master = NetworkMaster.Instance;
            var server = new TitleServer(entries);
            var client = new BelretecClient(server, master.Jsonizer);
            master.CleanManager();
            Set(master, "client", client);
            Set(master, "resourceManager", new ResourceManager(client));
            Set(master, "tutorialManager", new TutorialManager(client));
            return server;
        }

        private static void Set(NetworkMaster master, string field, object value)
        {
            typeof(NetworkMaster).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(master, value);
        }

        /// <summary>
        /// Plays frames until done says so, for at most ten seconds.
        /// </summary>
        public static void RunFramesUntil(System.Func<bool> done)
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && waited.Elapsed.TotalSeconds < 10)
            {
                PlayerLoopRunner.RunFrame();
            }
        }
    }
}
