using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Dummies;
using Game.Tests.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Shop
{
    /// <summary>The caches these tests set are process-wide, so the tests run one at a time.</summary>
    [CollectionDefinition("Shop caches", DisableParallelization = true)]
    public class ShopCacheCollection
    {
    }

    /// <summary>
    /// The game server of these tests: NetworkMaster's managers send their requests to the project's offline
    /// client, which answers from the [MatchURL] methods of the test's own object.
    /// </summary>
    internal static class ShopServer
    {
        public static void AnswerWith(object answers)
        {
            EngineScenes.LoadSingletons();
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.InitAsDummyMode();
            var client = new DummyBelretecHttpClient(1) { apiLagTimeMillisecounds = 0 };
            client.MountPaths(answers);
            typeof(NetworkMaster).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(NetworkMaster.Instance, new BelretecClient(client, NetworkMaster.Instance.Jsonizer));
            NetworkMaster.Instance.CleanManager();
            // The default handler, which skips the resource check, whatever observer an earlier test left.
            NetworkMaster.Instance.ResetAPIErrorHandler();
        }

        /// <summary>The Home scene, where the plane screens and their singletons live.</summary>
        public static Scene Home()
        {
            var scene = ScenePath.Home.GetScene();
            return scene.isLoaded ? scene : SceneManager.CreateScene(ScenePath.Home.sceneName);
        }

        /// <summary>Plays frames until the coroutine has run to its end.</summary>
        public static void Run(IEnumerator routine)
        {
            var done = false;
            CoroutineRunner.Instance.SafeStartCoroutine(routine, () => done = true);
            RunUntil(() => done);
        }

        public static void RunUntil(Func<bool> done)
        {
            var waited = Stopwatch.StartNew();
            while (!done() && waited.Elapsed.TotalSeconds < 10)
            {
                PlayerLoopRunner.RunFrame();
            }
        }
    }
}
