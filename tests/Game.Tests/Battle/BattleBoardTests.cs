/*
 * Tests the seeded battle board that BattleScene.Board builds. It checks the swaps the field
 * offers and which of them make a line, and how FrontLinePushCalculator spreads each side's bought
 * pushes over the columns. It also checks an AI decision made through AIBrainRunner, then written
 * to JSON and read back. The controller's CalculateHash is taken before each step that may try
 * moves, and compared after it, to prove the battle itself was left unchanged. Every test builds
 * its own board from seed 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belretec.Battle;
using Belretec.Battle.AI;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Network;
using Belretec.Network.API.Models;
using Elrezo.Json;
using Game.Tests.Card;
using UnityEngine;
using Xunit;

namespace Game.Tests.Battle
{
    /// <summary>
    /// Shares the "Shop caches" xUnit collection with the other test classes that write CardMaster
    /// data and static caches.
    /// </summary>
    [Collection("Shop caches")]
    public class BattleBoardTests
    {
        [Fact]
        public void TheSeedsBoardGivesTheMovesAndMatchesOfItsColoursAndAHashBothSidesAgreeOn()
        {
            // Each turn the controller offers the player's swaps, finds those that make a line
            // and sends the board's hash with its operation; the other side rebuilds the board
            // from the seed of the pairing.
            var battle = BattleScene.Board(7);
            // colorAt gives a unit's colour only on the self player's squares, and null off the
            // board or on the opponent's side.
            var field = battle.singletons.field;
            var self = battle.singletons.players.SelfPlayer;
            Func<int, int, UnitColor?> colorAt = (x, y) =>
            {
                var square = field.GetNormalSquare(x, y);
                return square != null && square.Owner == self ? square.unit.Color : (UnitColor?)null;
            };

            // The fill draws colours again until no line of three is left.
            Assert.Empty(field.FindMatches());

            // The expected list takes each square's right and lower neighbour once, so every
            // adjacent pair is counted in one direction only. A pair counts when both squares are
            // the player's and their colours differ or either holds a captain.
            var moves = field.FindPossibleMoves(self, false);
            var expected = new List<Unit.SwapMove>();
            for (var x = 0; x < field.Width; x++)
            {
                for (var y = 0; y < field.Height; y++)
                {
                    foreach (var next in new[] { new Square.SquareLoc(x + 1, y), new Square.SquareLoc(x, y + 1) })
                    {
                        // a and b may be null past the edge; they are read only after colorAt has
                        // returned non-null for both, so the last column and row are never
                        // dereferenced.
                        var a = field.GetNormalSquare(x, y);
                        var b = field.GetNormalSquare(next);
                        if (colorAt(x, y) != null && colorAt(next.x, next.y) != null
                            && (a.unit.Color != b.unit.Color || a.unit.IsCaptainUnit || b.unit.IsCaptainUnit))
                        {
                            expected.Add(new Unit.SwapMove(new Square.SquareLoc(x, y), next));
                        }
                    }
                }
            }
            // Both lists are sorted by their text, so the order in which the field lists its moves
            // does not matter.
            Assert.Equal(expected.OrderBy(m => m.ToString()), moves.OrderBy(m => m.ToString()));

            // A move matches when, after the swap, either moved unit stands in a line of three of
            // its colour on the player's side.
            Func<Unit.SwapMove, bool> makesLine = move =>
            {
                // swapped reads the colours as if the two squares had exchanged units, without
                // touching the field.
                Func<int, int, UnitColor?> swapped = (x, y) =>
                    x == move.selected.x && y == move.selected.y ? colorAt(move.target.x, move.target.y)
                    : x == move.target.x && y == move.target.y ? colorAt(move.selected.x, move.selected.y)
                    : colorAt(x, y);
                // run counts the unit itself, then steps forward and back along (dx, dy) while the
                // colour stays the same. Example: after the swap a row reads red, red, red, blue
                // at x = 0 to 3; run at x = 2 stops at blue going forward, counts x = 1 and x = 0
                // going back, stops at x = -1 and returns 3.
                Func<Square.SquareLoc, int, int, int> run = (at, dx, dy) =>
                {
                    var length = 1;
                    // For a move between two of the player's squares the moved colour is never
                    // null, so the null given off the board or on the opponent's side always ends
                    // the walk.
                    for (var step = 1; swapped(at.x + dx * step, at.y + dy * step) == swapped(at.x, at.y); step++) length++;
                    for (var step = 1; swapped(at.x - dx * step, at.y - dy * step) == swapped(at.x, at.y); step++) length++;
                    return length;
                };
                return new[] { move.selected, move.target }.Any(at => run(at, 1, 0) >= 3 || run(at, 0, 1) >= 3);
            };
            // The hash is taken before FindMatchingMoves tries its swaps, to be compared after it.
            var hash = battle.singletons.controller.CalculateHash();
            var matching = field.FindMatchingMoves(self, false).Select(m => m.move.ToString()).OrderBy(m => m).ToList();
            // Seed 7 gives at least one matching move, so the comparison below is not empty on
            // both sides.
            Assert.NotEmpty(matching);
            Assert.Equal(moves.Where(makesLine).Select(m => m.ToString()).OrderBy(m => m), matching);
            // Trying the swaps leaves the board as it was.
            Assert.Equal(hash, battle.singletons.controller.CalculateHash());

            // A new board from the same seed must give the same hash, and seed 8 a different one.
            Assert.Equal(hash, BattleScene.Board(7).singletons.controller.CalculateHash());
            Assert.NotEqual(hash, BattleScene.Board(8).singletons.controller.CalculateHash());
        }

        [Fact]
        public void APushSpreadsEachSidesPurchasesOverItsColumnsWithinWhatEachColumnAllows()
        {
            // The front-line pushes the players bought are placed by FrontLinePushCalculator.
            var battle = BattleScene.Board(7);
            var players = battle.singletons.players;
            var field = battle.singletons.field;
            var desired = new Dictionary<Player, int> { { players.LeftPlayer, 5 }, { players.RightPlayer, 2 } };

            // desired is passed by ref; here both counts come back unchanged because every split
            // fits.
            var pushes = FrontLinePushCalculator.GetPossiblePushes(battle.singletons, ref desired);

            Assert.Equal(5, desired[players.LeftPlayer]);
            Assert.Equal(2, desired[players.RightPlayer]);
            Assert.NotEmpty(pushes);
            foreach (var push in pushes)
            {
                // In each push's per-column dictionary the left player's pushes are positive and
                // the right player's negative. Each side's total must equal its request, and each
                // column must stay within what GetPossiblePushAmount allows each side.
                Assert.Equal(5, push.dict.Values.Where(v => v > 0).Sum());
                Assert.Equal(-2, push.dict.Values.Where(v => v < 0).Sum());
                Assert.All(push.dict, column => Assert.InRange(column.Value,
                    -field.GetPossiblePushAmount(column.Key, players.RightPlayer), field.GetPossiblePushAmount(column.Key, players.LeftPlayer)));
            }
            // One purchase of one side can go to any column.
            desired = new Dictionary<Player, int> { { players.LeftPlayer, 1 }, { players.RightPlayer, 0 } };
            // Single requires each push to use exactly one column. Across all pushes the distinct
            // results must be 1 in every column from 0 to Width - 1.
            var single = FrontLinePushCalculator.GetPossiblePushes(battle.singletons, ref desired)
                .Select(push => push.dict.Single(column => column.Value != 0)).Distinct().OrderBy(column => column.Key);
            Assert.Equal(Enumerable.Range(0, field.Width).Select(column => new KeyValuePair<int, int>(column, 1)), single);
        }

        [Fact]
        public void WhenNoSplitFitsBothSidesThePlayerWithFewerWorkableSplitsBuysLess()
        {
            // The columns take 4, 3, 4, 4, 3 and 4 pushes from either side, so the right
            // player's 19 fit only in five or six columns, and the left player's 4 not in the rest.
            var battle = BattleScene.Board(7);
            var players = battle.singletons.players;
            var desired = new Dictionary<Player, int> { { players.LeftPlayer, 4 }, { players.RightPlayer, 19 } };

            var pushes = FrontLinePushCalculator.GetPossiblePushes(battle.singletons, ref desired);

            Assert.Equal(4, desired[players.LeftPlayer]);
            // Only the right player's request drops, from 19 to 18, and every push then carries
            // the left player's full 4.
            Assert.Equal(18, desired[players.RightPlayer]);
            Assert.NotEmpty(pushes);
            Assert.All(pushes, push => Assert.Equal(4, push.dict.Values.Where(v => v > 0).Sum()));
        }

        [Fact]
        public void TheAIPlaysOnItsCloneAndItsOperationReachesTheOtherSideIntact()
        {
            // In a stage battle SingleplayerController has its AIBrainRunner decide the
            // opponent's operation on a copy of the battle; the operation goes out as an event.
            CardMaster.SetMaster<AIParameterStorage, AIParameterData>(new AIParameterData { id = 7, aiType = 1, parameterId = 70 });
            // AI parameter 7 points through parameterId 70 to these basic parameters; the
            // maxOperationCount of 3 is the upper bound asserted for the number of moves.
            CardMaster.SetMaster<BasicAIParameterStorage, BasicAIParameterData>(new BasicAIParameterData
            {
                id = 70, energeticHealthRatioPermill = 500, skillWeightPermill = 1200, passiveWeightPermill = 800, quitOperationCount = 2, maxOperationCount = 3,
            });
            var battle = BattleScene.Board(7);
            var opponent = battle.singletons.players.OpponentPlayer;
            var runner = new GameObject("Brain").AddComponent<AIBrainRunner>();
            // The runner's private controller field is set by reflection to the board's
            // controller, as BattleScene.SetSerialized does for other fields.
            typeof(AIBrainRunner).GetField("controller", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(runner, battle.singletons.controller);
            AIBrainFactoryFactory.InitAIParameter(7, runner);
            runner.Init(opponent);
            var hash = battle.singletons.controller.CalculateHash();

            PlayerOperation operation = null;
            // DecideOperation reports through a callback; RunUntil runs the engine's scenes until
            // that callback has fired.
            runner.DecideOperation(decided => operation = decided);
            EngineScenes.RunUntil(() => operation != null);

            Assert.NotNull(operation);
            // An unchanged hash shows the AI played on a copy, not on the battle.
            Assert.Equal(hash, battle.singletons.controller.CalculateHash());
            // Cast throws if any operation is not a move, so the AI may only produce moves here.
            var moves = operation.operations.Cast<PlayerOperation.OperationMove>().ToList();
            Assert.InRange(moves.Count, 1, 3);
            Assert.All(moves.SelectMany(move => move.swaps), swap =>
            {
                Assert.Same(opponent, battle.singletons.field.GetNormalSquare(swap.selected).Owner);
                Assert.Same(opponent, battle.singletons.field.GetNormalSquare(swap.target).Owner);
            });

            // As NetworkController sends it and BattlePoller reads it back for the other side.
            var jsonizer = Jsonizer.Default;
            // The type-hint template lets JSON read as the base BattleApiEventInfo come back as
            // the operation event, which the cast below needs.
            jsonizer.RegisterTemplate(new InfoTypeHintTemplate(jsonizer.Repo));
            var sent = new BattleApiOperationEventInfo(1, 12, operation.MakeOperationInfoList(), hash);
            var read = (BattleApiOperationEventInfo)jsonizer.FromJson<BattleApiEventInfo>(jsonizer.ToJson(sent));
            var received = PlayerOperation.FromEvent(read);

            // The hash sent with the operation arrives as prevHash, which the other side compares
            // against its own board.
            Assert.Equal(hash, read.prevHash);
            // Swaps are compared as joined text per move, keeping both the order of moves and the
            // order of swaps within each.
            Assert.Equal(moves.Select(move => string.Join(";", move.swaps)),
                received.operations.Cast<PlayerOperation.OperationMove>().Select(move => string.Join(";", move.swaps)));
        }
    }
}
