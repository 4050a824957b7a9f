using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Elrezo.Http;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Card
{
    /// <summary>
    /// A small card master (Resource.sqlite and its key file, where StorageRoot looks for them)
    /// and the player's owned cards, decks and favourite deck, as the card screens read them.
    /// </summary>
    public static class CardMaster
    {
        // Cards 1 and 2 are rarities of one line (1 evolves into 2), 6 another version of the same
        // heroine, 4 a feed card of weapon 100, 5 no captain, 7 not released yet.
        public const long Hero = 1, HeroRare = 2, OtherHero = 3, Feed = 4, NoCaptain = 5, OtherVersion = 6, Unreleased = 7;

        // Owned cards: 101 (card 1), 102 (card 3), 103 (feed), 104 (other version), 105 (no
        // captain), 106 (card 1, locked), 107 (card 3, in a deck), 108 (card 3, favourite), 109
        // (card 2).
        public const long Owned = 101, OwnedOther = 102, OwnedFeed = 103, OwnedOtherVersion = 104, OwnedNoCaptain = 105,
            OwnedLocked = 106, InDeck = 107, InFavourite = 108, OwnedRare = 109;

        static bool made;

        static CardData Card(long id, long heroId, long rarityId, long versionId, bool captain, int daysFromNow = -1)
        {
            return new CardData
            {
                id = id, heroId = heroId, rarityId = rarityId, weaponId = 100, cardVersionId = versionId,
                isCaptain = captain, beginDate = DateTime.Now.AddDays(daysFromNow), file = "card" + id,
            };
        }

        static void MakeMaster()
        {
            var path = ScenePath.IndependentSingletonMonoBehaviours;
            if (!path.GetScene().isLoaded)
            {
                SceneManager.LoadSceneAsync(path.sceneName, LoadSceneMode.Additive);
                for (var i = 0; i < 10 && !path.GetScene().isLoaded; i++)
                {
                    PlayerLoopRunner.RunFrame();
                }
            }

            File.Delete(StorageRoot.StorageSqlitePath);
            File.Delete(StorageRoot.StorageKeySqlitePath);
            var key = new DB(StorageRoot.StorageKeySqlitePath);
            key.Database.ExecuteNonQuery("CREATE TABLE Resourcekey(id INTEGER PRIMARY KEY, key TEXT)");
            key.Database.ExecuteNonQuery("INSERT INTO Resourcekey VALUES (1, 'key')");
            key.Close();

            var db = new DB(StorageRoot.StorageSqlitePath);
            new AutoTable(db).AutoCreate<CardData>();
            new AutoTable(db).AutoCreate<CardAttributeData>();
            new AutoTable(db).AutoCreate<RarityData>();
            new AutoTable(db).AutoCreate<CardEvolutionData>();
            db.GetOperation<CardEvolutionData>().Insert(new CardEvolutionData { id = 1, cardId = Hero, evolvedCardId = HeroRare });
            var cards = db.GetOperation<CardData>();
            cards.Insert(Card(Hero, 10, 1, 1, true));
            cards.Insert(Card(HeroRare, 10, 2, 1, true));
            cards.Insert(Card(OtherHero, 20, 1, 1, true));
            cards.Insert(Card(Feed, 30, 1, 1, true));
            cards.Insert(Card(NoCaptain, 40, 1, 1, false));
            cards.Insert(Card(OtherVersion, 10, 1, 2, true));
            cards.Insert(Card(Unreleased, 10, 3, 1, true, 30));
            db.GetOperation<CardAttributeData>().Insert(new CardAttributeData { id = 1, cardId = Feed, cardType = (int)Belretec.Common.Enum.CardType.Feed });
            var rarities = db.GetOperation<RarityData>();
            for (var rank = 1; rank <= 3; rank++)
            {
                rarities.Insert(new RarityData { id = rank, rank = rank, sortingOrder = rank });
            }
            db.Close();
        }

        /// <summary>
        /// Sets the master (once) and the player's caches afresh, as after the login fetches.
        /// </summary>
        public static void SetPlayer()
        {
            if (!made)
            {
                MakeMaster();
                made = true;
            }

            OwnedCardsCache.Instance.Set(new OwnedCardsResponseInfo(new List<OwnedCardInfo>
            {
                new OwnedCardInfo(Owned, Hero, 0, 1, false, 1),
                new OwnedCardInfo(OwnedOther, OtherHero, 0, 1, false, 1),
                new OwnedCardInfo(OwnedFeed, Feed, 0, 1, false, 1),
                new OwnedCardInfo(OwnedOtherVersion, OtherVersion, 0, 1, false, 1),
                new OwnedCardInfo(OwnedNoCaptain, NoCaptain, 0, 1, false, 1),
                new OwnedCardInfo(OwnedLocked, Hero, 0, 1, true, 1),
                new OwnedCardInfo(InDeck, OtherHero, 0, 1, false, 1),
                new OwnedCardInfo(InFavourite, OtherHero, 0, 1, false, 1),
                new OwnedCardInfo(OwnedRare, HeroRare, 0, 1, false, 1),
            }));
            DecksCache.Instance.Set(new AllDecksResponseInfo(new List<DeckInfo>
            {
                new DeckInfo(1, "deck", 0, new List<DeckCardInfo> { new DeckCardInfo { ownedCardId = InDeck } }),
            }));
            FlauntCardsCache.Instance.Set(new FlauntOwnedCardResponseInfo(new List<DeckCardInfo> { new DeckCardInfo { ownedCardId = InFavourite } }));
        }

        public static OwnedCardInfo OwnedCard(long ownedCardId)
        {
            return OwnedCardsCache.Instance.SafeGetById(ownedCardId).Get();
        }

        /// <summary>
        /// The server as the card routes meet it: each path answers the entry the test gives for
        /// it, and the bodies sent are kept by path. Disposing logs the player out again.
        /// </summary>
        public class Server : AbstractHttpClient, IDisposable
        {
            readonly Dictionary<string, string> entries;
            public readonly Dictionary<string, string> Sent = new Dictionary<string, string>();

            public Server(Dictionary<string, string> entries)
            {
                this.entries = entries;
            }

            public override Future<Response> Send(HttpMethod method, string path, Dictionary<string, string> headers, byte[] data)
            {
                Sent[path] = data == null ? "" : Encoding.UTF8.GetString(data);
                var body = "{\"resultCode\":1,\"entry\":" + entries[path] + "}";
                return FutureFactory.Success(new Response(new Request(method.ToString(), path, data)) { status = 200, bytes = Encoding.UTF8.GetBytes(body) });
            }

            public void Dispose()
            {
                NetworkMaster.Instance.Logout();
            }
        }

        /// <summary>
        /// Logs the player in, as after NetworkMaster.Login, with the managers talking to a server
        /// that gives these answers.
        /// </summary>
        public static Server Serve(Dictionary<string, string> entries)
        {
            PlayerPrefs.SetInt("Config.Mode", 5);
            NetworkMaster.Instance.InitAsDummyMode();
            NetworkMaster.Instance.LoginData.SetSessionKey("session");
            var server = new Server(entries);
            typeof(NetworkMaster).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(NetworkMaster.Instance, new BelretecClient(server, NetworkMaster.Instance.Jsonizer));
            NetworkMaster.Instance.CleanManager();
            return server;
        }

        /// <summary>
        /// A screen root of the home scene as its prefab puts it there, with its Start held back:
        /// Start builds the screen's parts from the prefab's fields, which are not here. A root
        /// made earlier this way is replaced.
        /// </summary>
        public static T HomeRoot<T>() where T : MonoBehaviour
        {
            var scene = ScenePath.Home.GetScene();
            if (!scene.isLoaded)
            {
                scene = SceneManager.CreateScene(ScenePath.Home.sceneName);
            }
            foreach (var old in UnityEngine.Object.FindObjectsOfType<T>())
            {
                UnityEngine.Object.DestroyImmediate(old.gameObject);
            }
            var gameObject = new GameObject(typeof(T).Name);
            SceneManager.MoveGameObjectToScene(gameObject, scene);
            var root = gameObject.AddComponent<T>();
            root.enabled = false;
            return root;
        }

        /// <summary>
        /// Plays frames until done holds.
        /// </summary>
        public static void Wait(Func<bool> done)
        {
            for (var frame = 0; frame < 100 && !done(); frame++)
            {
                PlayerLoopRunner.RunFrame();
            }
            Assert.True(done());
        }

        /// <summary>
        /// An owned card as the server writes it in an answer.
        /// </summary>
        public static string Json(OwnedCardInfo card)
        {
            return "{\"id\":" + card.id + ",\"cardId\":" + card.cardId + ",\"exp\":" + card.exp + ",\"rarityPoint\":" + card.rarityPoint
                + ",\"locked\":" + (card.locked ? "true" : "false") + ",\"limitLevelRarityId\":" + card.limitLevelRarityId + "}";
        }
    }
}
