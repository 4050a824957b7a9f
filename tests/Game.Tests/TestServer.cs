using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Dummies;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scenes the start loads and the frames the engine plays.
    /// </summary>
    internal static class EngineScenes
    {
        /// <summary>
        /// Loads the singletons' scene, as the title does before it reads local storage.
        /// </summary>
        public static void LoadSingletons()
        {
            var path = ScenePath.IndependentSingletonMonoBehaviours;
            if (!path.GetScene().isLoaded)
            {
                SceneManager.LoadSceneAsync(path.sceneName, LoadSceneMode.Additive);
                RunUntil(() => path.GetScene().isLoaded);
            }
        }

        /// <summary>
        /// The scene of the path, made empty when it is not loaded yet.
        /// </summary>
        public static Scene Open(ScenePath path)
        {
            var scene = path.GetScene();
            return scene.isLoaded ? scene : SceneManager.CreateScene(path.sceneName);
        }

        /// <summary>
        /// Plays frames until done holds, for at most ten seconds.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            var waited = Stopwatch.StartNew();
            bool finished;
            while (!(finished = done()) && waited.Elapsed.TotalSeconds < 10)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(finished);
        }

        /// <summary>
        /// Plays frames until the coroutine has run to its end.
        /// </summary>
        public static void Run(IEnumerator routine)
        {
            var done = false;
            CoroutineRunner.Instance.SafeStartCoroutine(routine, () => done = true);
            RunUntil(() => done);
        }
    }

    /// <summary>
    /// The game server as a test gives it: a path answers the entry set for it (or for the start of
    /// it) in the server's envelope; any other path goes to the offline client when one is mounted,
    /// else gets Status and Reply. The paths asked and the bodies sent are kept in order.
    /// </summary>
    internal class TestServer : AbstractHttpClient, IDisposable
    {
        /// <summary>The entry of each path: JSON as the server writes it, or a model.</summary>
        public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        public readonly List<string> Asked = new List<string>();
        public readonly List<string> Sent = new List<string>();
        public int Status = 404;
        public string Reply = "{\"resultCode\":0,\"message\":\"\"}";

        private readonly Jsonizer jsonizer = Jsonizer.Default;
        private DummyBelretecHttpClient offline;

        public TestServer()
        {
            // As NetworkMaster.InitJsonizer sets it up.
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
        }

        /// <summary>The game's client for this server.</summary>
        public BelretecClient Client()
        {
            return new BelretecClient(this, jsonizer);
        }

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
        {
            Asked.Add(path);
            Sent.Add(data == null ? string.Empty : Encoding.UTF8.GetString(data));
            var answer = Answers.FirstOrDefault(route => path.StartsWith(route.Key));
            if (answer.Key == null && offline != null)
            {
                return offline.Send(method, path, headers, data);
            }
            var body = answer.Key == null ? Reply : "{\"resultCode\":1,\"entry\":" + (answer.Value as string ?? jsonizer.ToJson(answer.Value)) + "}";
            var response = new Response(new Request(method.ToString(), path, data)) { status = answer.Key == null ? Status : 200, bytes = Encoding.UTF8.GetBytes(body) };
            foreach (var header in Headers)
            {
                response.headers[header.Key] = header.Value;
            }
            return FutureFactory.Success(response);
        }

        /// <summary>The body last sent to the path.</summary>
        public string Body(string path)
        {
            return Sent[Asked.LastIndexOf(path)];
        }

        /// <summary>
        /// A new NetworkMaster talking to a new server, its auth-free managers too: the singletons'
        /// scene loaded, the default error handler, the account of userId stored (none for 0) and,
        /// with session, logged in as after NetworkMaster.Login. The program has no other way to
        /// set the client than its field.
        /// </summary>
        public static TestServer Start(long userId = 0, bool session = false)
        {
            EngineScenes.LoadSingletons();
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.DeleteAccessToken();
            var master = NetworkMaster.Instance;
            if (userId != 0)
            {
                master.SetAccessToken(userId, "user" + userId, "key", "secret");
            }
            if (session)
            {
                master.LoginData.SetSessionKey("session");
            }
            var server = new TestServer();
            var client = server.Client();
            foreach (var (field, value) in new (string, object)[] { ("client", client), ("resourceManager", new ResourceManager(client)), ("tutorialManager", new TutorialManager(client)) })
            {
                typeof(NetworkMaster).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(master, value);
            }
            return server;
        }

        /// <summary>
        /// Has the project's offline client answer the paths without an entry, from the [MatchURL]
        /// methods of the test's own object.
        /// </summary>
        public TestServer Mount(object answers)
        {
            offline = new DummyBelretecHttpClient(1) { apiLagTimeMillisecounds = 0 };
            offline.MountPaths(answers);
            return this;
        }

        /// <summary>Logs the player out and deletes the stored account.</summary>
        public void Dispose()
        {
            NetworkMaster.Instance.DeleteAccessToken();
        }
    }
}
