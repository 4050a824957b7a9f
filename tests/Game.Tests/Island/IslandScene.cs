using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Storage;
using Belretec.Island;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using UnityEngine;
using UnityEngine.SceneManagement;
using TileType = Belretec.Common.Enum.TileType;

namespace Game.Tests.Island
{
    /// <summary>
    /// The island's master rows, added to the card master: a gold plant, two castles of three tiles
    /// and three leagues, each league naming the castle its players show.
    /// </summary>
    internal static class IslandMaster
    {
        // Tile 1 makes 1000 gold an hour; tiles 101-103 are castle 1 (the ids the server sends),
        // 201-203 castle 2, the castle of league 1.
        public const long GoldPlant = 1, Castle = 101, CastleThird = 103, LeagueCastle = 201, LeagueCastleThird = 203;

        // League 1 (rate 0-99) shows castle 2, league 2 (100-199) castle 1, league 3 (200-) a castle
        // that is not in the master.
        public const int Rate = 50, RateWithoutCastle = 250;

        public static void Make()
        {
            var castles = new List<CastleData>();
            var tiles = new List<TileData> { new TileData { id = GoldPlant, tileType = (int)TileType.Other, treasureType = TreasureType.Gold, maxStockpile = 1000, secondsToProduceMax = 3600, file = "plant" } };
            for (var castle = 1; castle <= 2; castle++)
            {
                castles.Add(new CastleData { id = castle, firstTileId = castle * 100 + 1, secondTileId = castle * 100 + 2, thirdTileId = castle * 100 + 3, marionetteCount = 3 });
                for (var slot = 1; slot <= 3; slot++)
                {
                    tiles.Add(new TileData { id = castle * 100 + slot, tileType = (int)TileType.Castle, treasureType = TreasureType.Ration, file = "castle" });
                }
            }
            CardMaster.SetMaster<TileStorage, TileData>(tiles.ToArray());
            CardMaster.SetMaster<CastleStorage, CastleData>(castles.ToArray());
            CardMaster.SetMaster<LeagueStorage, LeagueData>(
                new LeagueData { id = 1, name = "Bronze", lowerBoundRate = 0, isBeginner = true, castleId = 2, aiParameterId = 900000000000 },
                new LeagueData { id = 2, name = "Silver", lowerBoundRate = 100, castleId = 1, aiParameterId = 7 },
                new LeagueData { id = 3, name = "Gold", lowerBoundRate = 200, castleId = 9, aiParameterId = 8 });
        }
    }

    /// <summary>
    /// The player's island scene with the objects its scene file holds, logged in on the test's own
    /// server, and the caches the scene's first fetches fill.
    /// </summary>
    internal sealed class IslandScene : IDisposable
    {
        public const string OwnedTiles = "/api/user_island/owned_tiles", Pick = "/api/user_island/pick_from_owned_tiles", Move = "/api/user_island/move_owned_tiles";

        public static readonly RationInfo Ration = new RationInfo(100, new DateTime(2026, 1, 1, 12, 0, 0));

        public readonly TestServer Server;
        private readonly Scene scene;

        public IslandScene(int gold = 1000, int rate = IslandMaster.Rate)
        {
            IslandMaster.Make();
            UserInfoCache.Instance.Set(new UserResponseInfo(new UserInfo(1, "player", string.Empty, 200, 50, 0, 0, rate, string.Empty, 0, rate)));
            UserStatusCache.Instance.Set(new UserStatusResponseInfo(new UserStatusInfo(Treasure(gold), new List<BoostInfo>())));
            OwnedItemsCache.Instance.Set(new OwnedItemsResponseInfo(new List<OwnedItemInfo>()));
            Server = TestServer.Start(1, session: true);

            scene = SceneManager.CreateScene(ScenePath.Island.sceneName);
            foreach (var type in new[] { typeof(IslandSceneRoot), typeof(IslandAPI), typeof(IslandError), typeof(IslandVariables), typeof(ClientTileRepository), typeof(ClientItemRepository), typeof(ClientTreasure), typeof(ChangeHistory) })
            {
                var gameObject = new GameObject(type.Name);
                SceneManager.MoveGameObjectToScene(gameObject, scene);
                gameObject.AddComponent(type);
            }
        }

        public static UserTreasureInfo Treasure(int gold)
        {
            return new UserTreasureInfo(new RationInfo(Ration.baseQuantity, Ration.lastProduced), gold, 5, 5, 0, new List<OwnedItemInfo>());
        }

        public static OwnedTileInfo Tile(long ownedTileId, long tileId, DateTime lastPick, long carryOver = 0)
        {
            return new OwnedTileInfo(ownedTileId, tileId, ownedTileId, lastPick, carryOver, false);
        }

        /// <summary>
        /// Fetches the owned tiles from the server and builds the client tiles and treasure from the
        /// caches, as the scene's beginning state does.
        /// </summary>
        public void Begin(List<OwnedTileInfo> tiles, params OwnedTilePositionInfo[] positions)
        {
            Server.Answers[OwnedTiles] = new OwnedTilesResponseInfo(tiles, new List<OwnedTilePositionInfo>(positions));
            EngineScenes.Run(OwnedTilesCache.Instance.ForceUpdateCache());
            IslandUtility.SetClientTilesFromOwnedTilesCache();
            IslandUtility.SetClientTreasureFromUserStatusCache();
            IslandUtility.SetClientItemsFromOwnedItemsCache();
        }

        /// <summary>
        /// Plays frames until the island's calls (the refetches after a check among them) have
        /// been done for a few frames.
        /// </summary>
        public void Run()
        {
            var quiet = 0;
            EngineScenes.RunUntil(() => (quiet = IslandAPI.Instance.IsWaiting ? 0 : quiet + 1) > 5);
        }

        public void Dispose()
        {
            SceneManager.UnloadScene(scene);
            Server.Dispose();
        }
    }
}
