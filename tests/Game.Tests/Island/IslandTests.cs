/*
 * Checks how the player's island keeps its client tiles in step with the server. IslandScene sets
 * up an island with a given gold, league rate and owned tiles, answers requests from Answers by
 * path, logs paths in Asked and bodies in Body, and Run lets requests and their follow-ups finish.
 * Picks are counted on the client by ClientTileRepository.Pick at IslandVariables.beginPick and
 * then sent through IslandAPI. After a pick or a move, a check compares the client with the cache
 * and fetches the owned tiles again on a mismatch, unless IslandError already holds an error. Each
 * test works inside its own IslandScene, disposed at the end of its using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Cache;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Island;
using Belretec.Island.Effect.Evolution;
using Belretec.Island.Marionettes;
using Belretec.Island.UI.TileCommand;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Game.Tests.Card;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Island
{
    /// <summary>
    /// The player's island, from the owned tiles the server sends to the picks and moves sent
    /// back and the integrity check that follows each.
    /// </summary>
    [Collection("Engine")]
    public class IslandTests
    {
        /// <summary>
        /// Read once and without milliseconds; every time here is an offset from it, so equality
        /// checks such as LastPick against Now hold exactly.
        /// </summary>
        private static readonly DateTime Now = TimeUtility.GetNowWithoutMillseconds();

        [Fact]
        public void TilesFromTheServerArePickedUpToTheGoldCapAndTheServersAnswerPassesTheCheck()
        {
            // Gold starts 9 below 999 999 999, the cap this test reaches.
            using (var island = new IslandScene(gold: 999_999_990))
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now.AddSeconds(-133)) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0));
                var plant = ClientTileRepository.Instance.Get(2).Get();
                Assert.Equal(new HexagonalCoordinates(2, 0), plant.PlacingCoordinates);

                // As StockpileDirector picks: 133 s make 36 gold (3.6 s each) and leave 3 s; only 9
                // fit under the cap, and the other 27 go back as 97 s.
                IslandVariables.Instance.beginPick = Now;
                // The carry of 100 s is the 3 s left over plus the 97 s for the 27 gold the cap
                // kept back; LastPick becomes beginPick.
                Assert.Equal(9, ClientTileRepository.Instance.Pick(2));
                Assert.Equal(999_999_999, ClientTreasure.Instance.Get(TreasureEnum.Gold));
                Assert.Equal(100, plant.CarryOver);
                Assert.Equal(Now, plant.LastPick);

                // The answer matches the client exactly, with a carry of 100 and gold at the cap,
                // so the check has nothing to settle.
                island.Server.Answers[IslandScene.Pick] = new PickFromOwnedTilesResponseInfo(
                    new List<OwnedTileInfo> { IslandScene.Tile(2, IslandMaster.GoldPlant, Now, 100) }, IslandScene.Treasure(999_999_999));
                IslandAPI.Instance.Pick(Now, new List<long> { 2 });
                island.Run();

                // Of the logged requests, OwnedTiles appears once: the fetch made when the island
                // began, as the 1 + pick count in a later test also shows.
                Assert.StartsWith("{\"pickOwnedTileIds\":[2]", island.Server.Body(IslandScene.Pick));
                Assert.Equal(100, OwnedTilesCache.Instance.SafeGetById(2).Get().carryOver);
                Assert.Equal(999_999_999, UserStatusCache.Instance.SafeGet().Get().userStatusInfo.userTreasureInfo.gold);
                // The check after the pick finds the client as the server has it: nothing is fetched
                // again, no tile is rebuilt and no error is raised.
                Assert.Single(island.Server.Asked, IslandScene.OwnedTiles);
                // It is the same object, so the client tile was not rebuilt from the answer.
                Assert.Same(plant, ClientTileRepository.Instance.Get(2).Get());
                Assert.False(IslandError.Instance.HasError);
            }
        }

        private static ClientTile Client(long ownedTileId)
        {
            // The client's own view of a tile, as the repository holds it.
            return ClientTileRepository.Instance.Get(ownedTileId).Get();
        }

        private static ServerTile Cached(long ownedTileId)
        {
            // The tile as the cache holds it from the server.
            return OwnedTilesCache.Instance.SafeGetById(ownedTileId).Get();
        }

        [Fact]
        public void APickWaitsForMoreThanOnePercentOfTheStockpileAndForFiveMinutesAfterThePickBefore()
        {
            using (var island = new IslandScene())
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0));

                // 39 s make 10 of the 1000, which is not more than 1 %; 40 s make 11.
                Assert.False(Client(2).CanPick(Now.AddSeconds(39)));
                // A full stock of 1000 at 3.6 s each takes 3600 s; 39 s give 10 (10.8 rounded
                // down) and 40 s give 11 (11.1).
                Assert.True(Client(2).CanPick(Now.AddSeconds(40)));
                // The castle produces nothing.
                Assert.False(Client(1).CanPick(Now.AddHours(1)));

                // Picked at 40 s, when 11 gold are ready.
                IslandVariables.Instance.beginPick = Now.AddSeconds(40);
                Assert.Equal(11, ClientTileRepository.Instance.Pick(2));
                // The 299 s after the pick make some 83 gold, far over 1 %, so here only the five
                // minutes hold the pick back.
                Assert.False(Client(2).CanPick(Now.AddSeconds(40 + 299)));
                Assert.True(Client(2).CanPick(Now.AddSeconds(40 + 300)));
            }
        }

        [Fact]
        public void ACastleTileIsShownAsTheSameTileOfTheCastleOfThePlayersLeague()
        {
            var tiles = new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(3, IslandMaster.CastleThird, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now) };
            var positions = new[] { new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(3, 1, 1), new OwnedTilePositionInfo(2, 2, 0) };
            using (var island = new IslandScene())
            {
                island.Begin(tiles, positions);

                // Each castle tile takes its league's counterpart by the player's rate, while the
                // plant keeps its id.
                Assert.Equal(IslandMaster.LeagueCastle, Client(1).TileId);
                Assert.Equal(IslandMaster.LeagueCastleThird, Client(3).TileId);
                Assert.Equal(IslandMaster.GoldPlant, Client(2).TileId);
            }
            // A league whose castle the master does not hold leaves the tile as the server sent it.
            using (var island = new IslandScene(rate: IslandMaster.RateWithoutCastle))
            {
                // The same tiles, with a rate whose league has no castle in the master.
                island.Begin(tiles, positions);

                Assert.Equal(IslandMaster.Castle, Client(1).TileId);
            }
        }

        [Fact]
        public void ALayoutIsSavedOnlyWhenItChangedAndEveryTileStaysWithinFourStepsOfTheCastle()
        {
            using (var island = new IslandScene())
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0));

                var area = IslandUtility.PlacableArea;
                // The 61 cells are the hexagon of radius 4 around the castle: 1 + 6 × (1 + 2 + 3 +
                // 4).
                Assert.Equal(61, area.Count);
                Assert.All(area, cell => Assert.InRange(HexagonalCoordinates.Distance(cell, HexagonalCoordinates.Zero), 0, 4));

                // Entering the editing state takes the layout as it was.
                IslandSceneRoot.Instance.ChangeState(IslandState.NormalEditing);
                // The layout taken on entering the state is what CanSaveEditing compares with;
                // unchanged, only the no-change message comes back.
                Assert.Equal(new[] { "何も変更されていません" }, ClientTileRepository.Instance.CanSaveEditing());

                ClientTileRepository.Instance.Place(2, new HexagonalCoordinates(10, 0));
                // By the check, (10, 0) lies beyond four steps of the castle and (8, 0) within
                // them; as in a later test, where (4, 0) is one step from (2, 0), x goes by two
                // per step.
                Assert.Equal(new[] { "すべての島が配置できる範囲内に入っていません" }, ClientTileRepository.Instance.CanSaveEditing());

                ClientTileRepository.Instance.Place(2, new HexagonalCoordinates(8, 0));
                // An empty list of messages means the layout may be saved.
                Assert.Empty(ClientTileRepository.Instance.CanSaveEditing());
            }
        }

        [Fact]
        public void AFriendsIslandIsPlacedAroundItsOwnCastleAfterThePlayersIsland()
        {
            using (var island = new IslandScene())
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now) }, new OwnedTilePositionInfo(1, 0, 0));
                Assert.Contains(HexagonalCoordinates.Zero, IslandUtility.PlacableArea);

                // As the peeking states load a friend's island, whose castle stands elsewhere.
                var friendsCastle = new HexagonalCoordinates(20, 0);
                // Setting the friend's tiles moves the area with them, centring it on the friend's
                // castle ten steps out, so zero falls outside.
                IslandUtility.SetClientTilesFromInfos(new List<OwnedTileInfo> { IslandScene.Tile(7, IslandMaster.Castle, Now) },
                    new List<OwnedTilePositionInfo> { new OwnedTilePositionInfo(7, 20, 0) });

                Assert.Contains(friendsCastle, IslandUtility.PlacableArea);
                Assert.DoesNotContain(HexagonalCoordinates.Zero, IslandUtility.PlacableArea);
            }
        }

        [Fact]
        public void AWithdrawnTileLeavesTheIslandInTheCacheSoTheCheckAfterTheMoveFindsNoMismatch()
        {
            using (var island = new IslandScene())
            {
                // Tile 2 is full: picked two hours ago, with a whole stockpile's time carried.
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now.AddHours(-2), 3600), IslandScene.Tile(3, IslandMaster.GoldPlant, Now) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0), new OwnedTilePositionInfo(3, -2, 0));
                // Tile 2's 3600 s carried is the time of a whole stock of 1000 at 3.6 s; the move
                // answer lists only tile 3, which stays where it was.
                island.Server.Answers[IslandScene.Move] = new MoveOwnedTilesResponseInfo(new List<OwnedTilePositionInfo> { new OwnedTilePositionInfo(3, -2, 0) });

                // Withdrawing sends one move for the tiles that stay on the island, and tile 2 is
                // left out of it.
                TileCommandWithdrawal.Withdraw(2);
                island.Run();

                Assert.Single(island.Server.Asked, IslandScene.Move);
                var move = island.Server.Body(IslandScene.Move);
                Assert.Contains("\"ownedTileId\":3", move);
                Assert.DoesNotContain("\"ownedTileId\":2", move);
                // The cache keeps tile 2, marked invisible, instead of dropping it, and the client
                // tile goes to the warehouse; as both sides agree, the check raises no error.
                Assert.True(Cached(2).IsInvisible);
                Assert.Equal(new HexagonalCoordinates(-2, 0), Cached(3).Coordinates);
                Assert.Equal(HexagonalCoordinates.Zero, Cached(1).Coordinates);
                Assert.Equal(ClientTileState.Warehouse, Client(2).State);
                Assert.False(IslandError.Instance.HasError);
            }
        }

        [Fact]
        public void EachMismatchOfATilesStockIsSettledByFetchingTheTilesAgain()
        {
            using (var island = new IslandScene())
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now.AddSeconds(-40)) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0));

                // Two rounds show that a settled mismatch does not stop the check from running
                // after the next pick.
                for (var pick = 1; pick <= 2; pick++)
                {
                    IslandVariables.Instance.beginPick = Now;
                    // The client picks first, and the answer's gold equals the client's, so the
                    // carry is the only difference.
                    ClientTileRepository.Instance.Pick(2);
                    // The server carries 5 s more for each pick than the client does.
                    var picked = IslandScene.Tile(2, IslandMaster.GoldPlant, Now, 5 * pick);
                    island.Server.Answers[IslandScene.Pick] = new PickFromOwnedTilesResponseInfo(
                        new List<OwnedTileInfo> { picked }, IslandScene.Treasure(ClientTreasure.Instance.Get(TreasureEnum.Gold)));
                    // The fetch that settles the mismatch gets the server's tiles, with the larger
                    // carry.
                    island.Server.Answers[IslandScene.OwnedTiles] = new OwnedTilesResponseInfo(
                        new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), picked },
                        new List<OwnedTilePositionInfo> { new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0) });

                    IslandAPI.Instance.Pick(Now, new List<long> { 2 });
                    island.Run();

                    // There is one fetch from the start plus one per mismatch, so 2 after the
                    // first round and 3 after the second; the client then carries what the server
                    // has.
                    Assert.Equal(1 + pick, island.Server.Asked.Count(path => path == IslandScene.OwnedTiles));
                    Assert.Equal(5 * pick, Client(2).CarryOver);
                }
                Assert.False(IslandError.Instance.HasError);
            }
        }

        [Fact]
        public void ATileTheServerPutsElsewhereEndsInTheIslandsErrorAndNoCheckFollows()
        {
            using (var island = new IslandScene())
            {
                // Tile 3 was last picked 40 s ago, so 11 gold are ready for the pick made after
                // the error.
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now), IslandScene.Tile(3, IslandMaster.GoldPlant, Now.AddSeconds(-40)) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0), new OwnedTilePositionInfo(3, -2, 0));
                // The server answers the move with tile 2 one step from where the player has it.
                island.Server.Answers[IslandScene.Move] = new MoveOwnedTilesResponseInfo(
                    new List<OwnedTilePositionInfo> { new OwnedTilePositionInfo(2, 4, 0), new OwnedTilePositionInfo(3, -2, 0) });

                // The first argument lists tiles whose sale follows the move, as the next test
                // shows; here there are none.
                IslandAPI.Instance.Move(new List<long>(), Now);
                island.Run();

                // The position mismatch fetches nothing again (OwnedTiles is asked once in all)
                // and sets the error instead.
                Assert.True(IslandError.Instance.HasError);

                // From then on nothing is checked: a pick whose stock the server counts otherwise
                // fetches no tiles again.
                IslandVariables.Instance.beginPick = Now;
                ClientTileRepository.Instance.Pick(3);
                // The server's carry of 5 differs from the client's, a mismatch that, without the
                // error, brought a fetch in the test before.
                island.Server.Answers[IslandScene.Pick] = new PickFromOwnedTilesResponseInfo(
                    new List<OwnedTileInfo> { IslandScene.Tile(3, IslandMaster.GoldPlant, Now, 5) }, IslandScene.Treasure(ClientTreasure.Instance.Get(TreasureEnum.Gold)));
                IslandAPI.Instance.Pick(Now, new List<long> { 3 });
                island.Run();

                // There is one pick, and still only the one fetch from the start.
                Assert.Single(island.Server.Asked, IslandScene.Pick);
                Assert.Single(island.Server.Asked, IslandScene.OwnedTiles);
            }
        }
        [Fact]
        public void AMoveTheServerRefusesEndsInTheIslandsErrorAndTheSaleBehindItIsNotSent()
        {
            using (var island = new IslandScene())
            {
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now), IslandScene.Tile(3, IslandMaster.GoldPlant, Now) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0), new OwnedTilePositionInfo(3, -2, 0));
                // The move has no answer, so the server refuses it.

                IslandAPI.Instance.Move(new List<long> { 3 }, Now);
                // Run lets the failed move, and whatever would follow it, finish before the log is
                // read.
                island.Run();

                // One move and no sale; the single OwnedTiles is the one from the start, so the
                // refusal fetched nothing again.
                Assert.Single(island.Server.Asked, IslandScene.Move);
                Assert.DoesNotContain("/api/user_island/tile_sell", island.Server.Asked);
                Assert.Single(island.Server.Asked, IslandScene.OwnedTiles);
                Assert.True(IslandError.Instance.HasError);
            }
        }

        [Fact]
        public void AMarionetteFindsNoLandingSpotWhileNoTileOfTheIslandIsShown()
        {
            using (var island = new IslandScene())
            {
                // Given no rows, each call leaves its table present and empty and has its storage
                // read it again.
                CardMaster.SetMaster<PersonalityStorage, PersonalityData>();
                CardMaster.SetMaster<CardPersonalityStorage, CardPersonalityData>();
                CardMaster.SetMaster<MarionetteDemeanorStorage, MarionetteDemeanorData>();
                island.Begin(new List<OwnedTileInfo> { IslandScene.Tile(1, IslandMaster.Castle, Now), IslandScene.Tile(2, IslandMaster.GoldPlant, Now) },
                    new OwnedTilePositionInfo(1, 0, 0), new OwnedTilePositionInfo(2, 2, 0));
                // The tiles are on the island, but none of them is shown yet.
                var shown = new GameObject(nameof(DisplayTileRepository));
                SceneManager.MoveGameObjectToScene(shown, EngineScenes.Open(ScenePath.Island));
                // The repository of shown tiles is added to the island scene with no tile in it,
                // so there is nowhere to land.
                shown.AddComponent<DisplayTileRepository>();
                var marionette = new GameObject(nameof(Marionette)).AddComponent<Marionette>();

                Assert.True(MarionetteLandingSpotUtility.GetEmptyLandingSpot(marionette).IsEmpty);
                // Destroyed by hand so it does not outlive the test.
                UnityEngine.Object.DestroyImmediate(marionette.gameObject);
            }
        }

        [Fact]
        public void ATileOfTheUpgradeEffectWhoseModelCannotBeLoadedIsBuiltWithoutIt()
        {
            using (new IslandScene())
            {
                // Only the scene is set up; no island begins.
                var parent = new GameObject("base tiles");
                var builder = new GameObject(nameof(SimpleTileBuilder)).AddComponent<SimpleTileBuilder>();

                // No asset bundle can be loaded here, so the plant's model is not found.
                builder.Init(IslandMaster.GoldPlant, parent);
                // The build still finishes, so RunUntil ends, with no MeshRenderer.
                EngineScenes.RunUntil(() => builder.IsBuilt);
                Assert.Null(builder.MeshRenderer);
                // The parent made for this test is destroyed by hand.
                UnityEngine.Object.DestroyImmediate(parent);
            }
        }
    }
}
