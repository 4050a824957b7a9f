using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Json;
using Elrezo.Migrate;
using Game.Tests.Card;
using UnityEngine;

namespace Game.Tests.Battle
{
    /// <summary>
    /// The game server as a test gives it: each path is answered with the model set for it, in the
    /// server's envelope, and every request is kept. Install puts it behind NetworkMaster's
    /// managers, where the game's host would be.
    /// </summary>
    internal class GameServer : AbstractHttpClient
    {
        private readonly Jsonizer jsonizer;
        private readonly Dictionary<string, object> answers = new Dictionary<string, object>();

        /// <summary>The path and body of every request, in the order sent.</summary>
        public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();

        private GameServer(Jsonizer jsonizer)
        {
            this.jsonizer = jsonizer;
        }

        public static GameServer Install()
        {
            // As NetworkMaster.InitJsonizer sets it up.
            var jsonizer = Jsonizer.Default;
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
            var server = new GameServer(jsonizer);
            typeof(NetworkMaster).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(NetworkMaster.Instance, new BelretecClient(server, jsonizer));
            NetworkMaster.Instance.CleanManager();
            NetworkMaster.Instance.ResetAPIErrorHandler();
            return server;
        }

        public void Answer(string path, object model)
        {
            answers[path] = model;
        }

        public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
        {
            Requests.Add(new KeyValuePair<string, string>(path, data == null ? null : Encoding.UTF8.GetString(data)));
            var body = "{\"resultCode\":1,\"entry\":" + jsonizer.ToJson(answers[path]) + "}";
            return FutureFactory.Success(new Response(new Request(method.ToString(), path, data)) { bytes = Encoding.UTF8.GetBytes(body) });
        }

        /// <summary>
        /// Plays frames until the condition holds, as the engine would while the coroutines wait.
        /// </summary>
        public static void RunUntil(System.Func<bool> done)
        {
            for (var frame = 0; frame < 200 && !done(); frame++)
            {
                PlayerLoopRunner.RunFrame();
            }
        }

        /// <summary>
        /// Puts the rows of one master table into the master CardMaster writes, in place of those
        /// it held, and has its storage read them afresh.
        /// </summary>
        public static void SetMaster<TStorage, TData>(params TData[] rows)
            where TStorage : BaseStorage<TStorage, TData> where TData : BaseStorageData, new()
        {
            CardMaster.SetPlayer();
            var db = OneSceneSingletonMonoBehaviour<StorageRoot>.Instance.Database;
            new AutoTable(db).AutoCreate<TData>();
            var table = db.GetOperation<TData>();
            db.Database.ExecuteNonQuery("DELETE FROM " + table.Converter.TableName);
            foreach (var row in rows)
            {
                table.Insert(row);
            }
            BaseStorage<TStorage, TData>.Instance.Clear();
        }
    }
}
