using System;
using System.Collections.Generic;
using System.IO;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Card
{
    /// <summary>
    /// A small card master (Resource.sqlite and its key file, where StorageRoot looks for them)
    /// and the player's owned cards, decks and favourite deck, as the card screens read them.
    /// </summary>
    public static class CardMaster
    {
        // Cards 1 and 2 are rarities of one line (1 evolves into 2), 6 another version of the same
        // heroine, 4 a feed card of weapon 100, 5 no captain, 7 not released yet. Card n costs 10n.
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
                isCaptain = captain, beginDate = DateTime.Now.AddDays(daysFromNow), file = "card" + id, cost = (int)id * 10,
            };
        }

        static void MakeMaster()
        {
            EngineScenes.LoadSingletons();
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

        /// <summary>
        /// Puts the rows of one master table into the master, in place of those it held, and has
        /// its storage read them afresh.
        /// </summary>
        public static void SetMaster<TStorage, TData>(params TData[] rows)
            where TStorage : BaseStorage<TStorage, TData> where TData : BaseStorageData, new()
        {
            SetPlayer();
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

        public static OwnedCardInfo OwnedCard(long ownedCardId)
        {
            return OwnedCardsCache.Instance.SafeGetById(ownedCardId).Get();
        }

        /// <summary>
        /// A screen root of the home scene as its prefab puts it there, with its Start held back:
        /// Start builds the screen's parts from the prefab's fields, which are not here. A root
        /// made earlier this way is replaced.
        /// </summary>
        public static T HomeRoot<T>() where T : MonoBehaviour
        {
            var scene = EngineScenes.Open(ScenePath.Home);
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
        /// An owned card as the server writes it in an answer.
        /// </summary>
        public static string Json(OwnedCardInfo card)
        {
            return "{\"id\":" + card.id + ",\"cardId\":" + card.cardId + ",\"exp\":" + card.exp + ",\"rarityPoint\":" + card.rarityPoint
                + ",\"locked\":" + (card.locked ? "true" : "false") + ",\"limitLevelRarityId\":" + card.limitLevelRarityId + "}";
        }
    }
}
