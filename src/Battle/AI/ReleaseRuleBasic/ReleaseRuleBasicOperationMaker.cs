/*
 * Turns an ordered list of operation aims into the unit moves and skill uses for one turn, as a
 * coroutine that yields between steps. MakeOperation resets per-pass state and reserves the
 * planned captain squares on a fresh PathFindingField. It then walks the aims: move aims mark a
 * captain as due to move, and attack or skill aims first move that captain to its planned square.
 * Attacks fill cells to make or complete a line of three (IncreaseCombo) or, failing that, add one
 * cell to an existing line of three (IncreaseOverflow). Every move is swapped logically on the
 * brain's field and its end cell fixed, so later searches see the updated board.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Battle.AI;
using Elrezo;
using UnityEngine;

namespace Belretec.Battle.AI.ReleaseRuleBasic {
    using OperationAim = BasicAIBrain.OperationAim;

    public class ReleaseRuleBasicOperationMaker : BasicAIBrain.IOperationMaker {
        public int TargetComboCount{ get; set; }
        public int QuitOperationCount{ get; set; }
        public int MaxOperationCount{ get; set; }
        public BasicAIBrain Brain{ get; private set; }
        /// <summary>
        /// Recreated by each InitMakingOperation. It holds the reserved captain squares and every
        /// destination fixed during the current pass, and the line searches read its cells.
        /// </summary>
        private PathFindingField pathFindingField;

        /// <summary>
        /// Still unfixed units, self
        /// </summary>
        private Dictionary<Belretec.Common.Enum.UnitColor, List<Soldier>> unfixedSelfUnits = new Dictionary<Belretec.Common.Enum.UnitColor, List<Soldier>>();
        /// <summary>
        /// fixed self units
        /// </summary>
        private Dictionary<Belretec.Common.Enum.UnitColor, List<Unit>> fixedSelfUnits = new Dictionary<Belretec.Common.Enum.UnitColor, List<Unit>>();

        public ReleaseRuleBasicOperationMaker(int quitOperationCount = 12, int maxOperationCount = 20, int targetComboCount = 5) {
            QuitOperationCount = quitOperationCount;
            MaxOperationCount = maxOperationCount;
            TargetComboCount = targetComboCount;
        }

        public void Init(BasicAIBrain brain) {
        }

        /// <summary>
        /// Results reach ret.operations only after the aim loop ends, so ret must already hold a
        /// list. Yielded IEnumerators must run to completion before this method resumes, because
        /// the move and attack lists are read right after each such yield.
        /// </summary>
        public IEnumerator MakeOperation(
            BasicAIBrain brain,
            Dictionary<Belretec.Common.Enum.UnitColor, Square.SquareLoc> captainPositions,
            IEnumerable<OperationAim> operationAims,
            PlayerOperation ret)
        {
            Brain = brain;
            InitMakingOperation();
            yield return null;

            var operations = new List<PlayerOperation.Operation>();
            // Per color, an absent entry or true means the captain still moves before its next
            // attack or skill; false means that move was made.
            var IsMoved = new Dictionary<Belretec.Common.Enum.UnitColor, bool>();
            var aliveCaptainUnits = brain.SelfAliveCaptainUnitPerColor;
            // そのオペレーションを実行したときに攻撃できる可能性のある色を保持する
            var canIncreaseColors = new HashSet<Belretec.Common.Enum.UnitColor>(
                from cu in aliveCaptainUnits.Values select cu.Color);
            // 現在のオペレーションで動かす可能性のないキャプテンの位置を予約する
            ReserveCaptainLocations(captainPositions.Values);
            yield return null;

            foreach (var a in operationAims) {
                var color = a.color;
                // 全ての色がオペレーションを実行したときに攻撃できないことが分かっているなら終了する
                if (canIncreaseColors.Count <= 0) {
                    break;
                }
                // オペレーションを実行したときに攻撃できないことが分かっている色なら読み飛ばす
                if (!canIncreaseColors.Contains(color)) {
                    continue;
                }
                yield return null;
                var aim = a;
                switch (aim.operationType) {
                    case BasicAIBrain.OperationType.Attack: {
                        // Setting false afterwards keeps a later attack or skill aim of the same
                        // color from moving the captain again.
                        if (IsMoved.GetValueOrDefault(color, true)) {
                            var moveOpes = new List<PlayerOperation.OperationMove>();
                            yield return AddOperationMove(color, captainPositions[color], moveOpes);
                            AddOperationHelper(operations, moveOpes);
                            IsMoved[color] = false;
                            yield return null;
                        }
                        var playerOperation = new PlayerOperation();
                        yield return AddOperationAttack(color, playerOperation);
                        // An empty batch drops the color for the rest of the pass. A batch is kept
                        // only while the total stays under MaxOperationCount: with 30, 24 planned
                        // plus 5 gives 29 and is kept, while 24 plus 6 is discarded.
                        if (playerOperation.operations.Count <= 0) {
                            // このオペレーションを実行しても攻撃できないことが確定したなら、この色をリストから除外する
                            canIncreaseColors.Remove(color);
                        } else if (operations.Count + playerOperation.operations.Count < MaxOperationCount) {
                            operations.AddRange(playerOperation.operations);
                        } else {
                            // The moves are already applied to the working field, so planning stops here.
                            canIncreaseColors.Clear();
                        }
                        break;
                    }
                    case BasicAIBrain.OperationType.FireSkill: {
                        if (!aliveCaptainUnits.TryGetValue(color, out var cu)) {
                            Debug.LogError("don't operate dead captain unit");
                            break;
                        }
                        // The skill is planned only if some target is reachable from a planned
                        // captain square; otherwise the captain stays unmoved.
                        if (!(IsHitSkill(cu.captain, captainPositions.Values, brain))) {
                            break;
                        }
                        // 移動できるならキャプテンを移動させる
                        if (IsMoved.GetValueOrDefault(color, true)) {
                            var moveOpes = new List<PlayerOperation.OperationMove>();
                            yield return AddOperationMove(color, captainPositions[color], moveOpes);
                            AddOperationHelper(operations, moveOpes);
                            IsMoved[color] = false;
                        }
                        operations.Add(new PlayerOperation.OperationSkill(color));
                        break;
                    }
                    case BasicAIBrain.OperationType.Move: {
                        // このままでは複数のキャプテンを移動させようとした場合にエラーになる
                        if (IsMoved.ContainsKey(color)) {
                            UnityEngine.Debug.LogWarning($"{color} move operation aim called twice!");
                            break;
                        }
                        IsMoved.Add(color, true);
                        break;
                    }
                }
                // 規定の手数に達したので終了する
                if (operations.Count >= QuitOperationCount) {
                    break;
                }
                yield return null;
            }

            ret.operations.AddRange(operations);
        }

        #region 利き判定
        /// <summary>
        /// Targets come from the opposing side, own side or both, per the skill's friend-or-foe
        /// setting. A hit is reported when any square of the skill's inverse shape around a target
        /// is one of the planned captain squares of any color. An unhandled setting gives no
        /// targets and so false.
        /// </summary>
        private bool IsHitSkill(Captain captain, ICollection<Square.SquareLoc> captainPositions, BasicAIBrain brain) {
            var targets = new List<CaptainUnit>();
            switch (captain.skill.GetTargetFriendOrFoe()) {
                case Belretec.Battle.Skills.Target.FriendOrFoe.Foe: {
                    targets.AddRange(brain.OpponentCaptainUnitsEnumerable);
                    break;
                }
                case Belretec.Battle.Skills.Target.FriendOrFoe.Friend: {
                    targets.AddRange(brain.SelfCaptainUnitsEnumerable);
                    break;
                }
                case Belretec.Battle.Skills.Target.FriendOrFoe.All: {
                    targets.AddRange(brain.OpponentCaptainUnitsEnumerable);
                    targets.AddRange(brain.SelfCaptainUnitsEnumerable);
                    break;
                }
                default: {
                    break;
                }
            }
            foreach (var captainTarget in targets) {
                var shape = captain.skill.GetShapeInverse(captainTarget.Square);
                if (shape.Any(sq => captainPositions.Contains(sq.location))) {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region オペレーションの作成準備
        /// <summary>
        /// Copies each color's soldiers into new lists so removals never touch the brain's
        /// collections. Every UnitColor value gets an entry, empty when the brain has none, so
        /// later indexing by color finds a key. Clearing first is needed because Add throws on an
        /// existing key. The new PathFindingField drops earlier reservations and fixes, and must
        /// exist before ReserveCaptainLocations runs.
        /// </summary>
        private void InitMakingOperation() {
            unfixedSelfUnits.Clear();
            fixedSelfUnits.Clear();
            foreach (var color in System.Enum.GetValues(typeof(Belretec.Common.Enum.UnitColor)).Cast<Belretec.Common.Enum.UnitColor>()) {
                var units = new List<Soldier>();
                if (Brain.SelfSoldiersPerColor.TryGetValue(color, out var list)) {
                    foreach (var soldier in list) {
                        units.Add(soldier);
                    }
                }
                unfixedSelfUnits.Add(color, units);
                fixedSelfUnits.Add(color, new List<Unit>());
            }

            pathFindingField = new PathFindingField();
            pathFindingField.Init(Brain.Field, Brain.Owner);
        }

        private void ReserveCaptainLocations(IEnumerable<Square.SquareLoc> captainLocations) {
            foreach(var captainLocation in captainLocations) {
                pathFindingField.Reserve(captainLocation);
            }
        }
        #endregion

        #region オペレーション作成決定力
        /// <summary>
        /// The overflow fallback runs only when IncreaseCombo left operations null. Afterwards the
        /// list is never null, and an empty list means no attack for this color.
        /// </summary>
        private IEnumerator AddOperationAttack(Belretec.Common.Enum.UnitColor color, PlayerOperation ret) {
            // コンボしだす
            yield return IncreaseCombo(color, ret);

            if (ret.operations == null) {
                // 余力だす
                yield return IncreaseOverflow(color, ret);
            }

            // どれも見付からなかったら、諦める
            if (ret.operations == null) {
                ret.operations = new List<PlayerOperation.Operation>();
            }
        }

        /// <summary>
        /// Moveするよ
        /// </summary>
        /// <param name="captainColor">Move対象キャプテンの色</param>
        /// <param name="destination">移動先</param>
        /// <param name="operations">オペレーションの結果が帰ってくる</param>
        private IEnumerator AddOperationMove(Belretec.Common.Enum.UnitColor captainColor, Square.SquareLoc destination, List<PlayerOperation.OperationMove> operations) {
            // Without a living captain of this color the list is emptied and no move is planned.
            var cu = Brain.SelfAliveCaptainUnitPerColor.GetValueOrDefault(captainColor, null);
            if (cu == null) {
                operations.Clear();
                yield break;
            }
            yield return Move(cu.Square.location, destination, operations);
        }

        /// <summary>
        /// operationsに、srcを追加する
        /// </summary>
        private void AddOperationHelper(List<PlayerOperation.Operation> operations, List<PlayerOperation.OperationMove> src) {
            foreach (var s in src) {
                operations.Add(s);
            }
        }

        /// <summary>
        /// The null test lets neighbour walks end at the field edge as well as at the first cell
        /// that is not unfixed.
        /// </summary>
        private bool IsUnfixed(Cell<PathFindingModel> cell) {
            if (cell == null) {
                return false;
            }
            return cell.model.IsUnfixed;
        }

        /// <summary>
        /// Moveする
        /// </summary>
        /// <param name="srcLoc">移動対象</param>
        /// <param name="destLoc">移動先</param>
        /// <param name="operations">オペレーションの結果が帰ってくる</param>
        private IEnumerator Move(Square.SquareLoc srcLoc, Square.SquareLoc destLoc, List<PlayerOperation.OperationMove> operations) {
            // The unit is read before the swaps, since afterwards another unit may stand at
            // srcLoc. The path's swaps are applied to the brain's field in order, then destLoc is
            // fixed so later path finding and line searches treat it as taken.
            Square square = Brain.Field.GetNormalSquare(srcLoc);
            if(square == null) {
                operations.Clear();
                yield break;
            }
            var unit = square.unit;
            // 経路を見付ける
            var path = pathFindingField.MakePath(srcLoc, destLoc);
            yield return null;
            operations.AddRange(path);
            // 経路を元に論理的に動かす
            foreach (var operation in operations) {
                foreach (var swap in operation.swaps) {
                    Unit.SwapLogical(Brain.Field, swap.selected, swap.target);
                }
            }
            yield return null;
            // 確定する
            pathFindingField.Fix(destLoc);
            // 未確定ユニットリストを修正する
            yield return null;
            // If the unit is not a Soldier, the as-cast yields null and Remove finds nothing, yet
            // the unit still joins its color's fixed list and can seed later line searches.
            unfixedSelfUnits[unit.Color].Remove(unit as Soldier);
            fixedSelfUnits[unit.Color].Add(unit);
        }

        /// <summary>
        /// 指定unitsのなかから最もlocationから近いunitを返却
        /// </summary>
        /// <returns>見付けたunit, 該当がない場合はnull</returns>
        private Soldier FindNearSoldier(ICollection<Soldier> soldiers, Square.SquareLoc location) {
            // Scores by Manhattan distance: a soldier at (2,5) scores 2 + 4 = 6 against location
            // (4,1).
            return soldiers.MinBy((soldier) => {
                var l = soldier.Square.location;
                return System.Math.Abs(l.x - location.x) +
                    System.Math.Abs(l.y - location.y);
            });
        }
        #endregion

        #region Comboを増やす
        /// <summary>
        /// コンボを増やす
        /// </summary>
        private IEnumerator IncreaseCombo(Belretec.Common.Enum.UnitColor color, PlayerOperation playerOperation) {
            // Null tells AddOperationAttack that no combo was found; a list is created only once
            // enough soldiers exist for the chosen cells.
            playerOperation.operations = null;
            // 動かせるユニットが無いと始まらない
            if (unfixedSelfUnits[color].Count <= 0) {
                yield break;
            }
            // 余剰連結を作る
            var comboPlace = FindAdditiveComboArea(color);
            yield return null;
            // 余剰連結を見付けられなかったら通常連結する
            if (comboPlace.Count <= 0) {
                comboPlace = FindNewComboArea();
            }
            yield return null;
            // ユニット数が足りなかったら終了
            if (comboPlace.Count <= 0 || unfixedSelfUnits[color].Count < comboPlace.Count) {
                yield break;
            }
            // 有りそうな配置が見付かった場合はPlayerOperationを初期化して巡回する
            playerOperation.operations = new List<PlayerOperation.Operation>();
            foreach (var destLoc in comboPlace) {
                // 最も近いユニットを持ってくる
                var useUnit = FindNearSoldier(unfixedSelfUnits[color], destLoc);
                var srcLoc = useUnit.Square.location;
                // 移動
                var operationMoves = new List<PlayerOperation.OperationMove>();
                yield return Move(srcLoc, destLoc, operationMoves);
                // オペレーション追加
                AddOperationHelper(playerOperation.operations, operationMoves);
            }
        }

        ///<summary>
        /// 使っていない未確定ユニットを持ってきて、
        /// すでに固定されているユニットがC3になるように置く
        /// </summary>
        private List<Square.SquareLoc> FindAdditiveComboArea(Belretec.Common.Enum.UnitColor color) {
            // For each fixed unit of the color, need is the cell count that completes a vertical
            // line of three. Free cells are gathered upward, then downward, each walk stopping at
            // the first cell that is not unfixed. The horizontal line is tried the same way,
            // rightward then leftward. The first unit that can be completed wins; otherwise the
            // list is empty.
            List<Square.SquareLoc> ret = new List<Square.SquareLoc>();
            foreach (var unit in fixedSelfUnits[color]) {
                ret.Clear();
                var cell = pathFindingField.Get(unit.Square.location);
                int need = 3 - cell.model.verticalConnectingCount;
                // 2回の繰り返しは不自然だが、Cを生成できる可能性の高い配置を優先したいので、可能性の判明しているものから評価する
                // 心棒繋ぎ
                if (need > 0 && cell.model.verticalCapacity >= 3) {
                    // Example: count 1 gives need 2. One unfixed cell above followed by a fixed
                    // one yields one location, and the downward walk adds the unfixed cell below.
                    for (var c = cell.OwnerTop; ret.Count < need && IsUnfixed(c); c = c.OwnerTop) {
                        ret.Add(c.location);
                    }
                    for (var c = cell.OwnerBottom; ret.Count < need && IsUnfixed(c); c = c.OwnerBottom) {
                        ret.Add(c.location);
                    }
                }
                // With the line already at three, need is 0 and ret is empty, so without need > 0
                // an empty list would count as success.
                if (need > 0 && ret.Count >= need) {
                    return ret;
                }
                ret.Clear();
                // 横棒繋ぎ
                need = 3 - cell.model.horizontalConnectingCount;
                if (need > 0 && cell.model.horizontalCapacity >= 3) {
                    for (var c = cell.OwnerRight; ret.Count < need && IsUnfixed(c); c = c.OwnerRight) {
                        ret.Add(c.location);
                    }
                    for (var c = cell.OwnerLeft; ret.Count < need && IsUnfixed(c); c = c.OwnerLeft) {
                        ret.Add(c.location);
                    }
                }
                if (need > 0 && ret.Count >= need) {
                    return ret;
                }
            }
            ret.Clear();
            return ret;
        }

        /// <summary>
        /// 新規にコンボを作る場所を見付け、返却する
        /// </summary>
        private List<Square.SquareLoc> FindNewComboArea() {
            // Ignores color: in the field's top-to-bottom cell order it returns the first run of
            // three unfixed cells going down from a cell, else going right. Empty means no run
            // exists.
            var ret = new List<Square.SquareLoc>();
            foreach (var cell in pathFindingField.AllSquaresOwnerTopToBottom()) {
                if (!cell.model.IsUnfixed) {
                    continue;
                }
                // 心棒繋ぎ
                ret.Clear();
                for (var c = cell; ret.Count < 3 && IsUnfixed(c); c = c.OwnerBottom) {
                    ret.Add(c.location);
                }
                if (ret.Count >= 3) {
                    return ret;
                }
                // 横棒繋ぎ
                ret.Clear();
                for (var c = cell; ret.Count < 3 && IsUnfixed(c); c = c.OwnerRight) {
                    ret.Add(c.location);
                }
                if (ret.Count >= 3) {
                    return ret;
                }
            }
            ret.Clear();
            return ret;
        }

        #endregion

        #region Overflowを作る
        private IEnumerator IncreaseOverflow(Belretec.Common.Enum.UnitColor color, PlayerOperation ret) {
            ret.operations = null;

            // 動かせるユニットが無いと始まらない
            if (unfixedSelfUnits[color].Count <= 0) {
                yield break;
            }
            // 余力
            var destLoc = FindAdditiveOverflowArea(color);
            yield return null;
            // FindAdditiveOverflowArea reports failure as (-1, -1); a null cell here leaves
            // operations null.
            var destCell = pathFindingField.Get(destLoc);
            if (destCell == null) {
                // 見付けられなかった
                yield break;
            }
            // 見付かったらPlayerOperationを作る
            ret.operations = new List<PlayerOperation.Operation>();
            // 最も近いユニットを持ってくる
            var useUnit = FindNearSoldier(unfixedSelfUnits[color], destLoc);
            var srcLoc = useUnit.Square.location;
            // 移動
            var operationMoves = new List<PlayerOperation.OperationMove>();
            yield return Move(srcLoc, destLoc, operationMoves);
            // オペレーション追加
            AddOperationHelper(ret.operations, operationMoves);
        }

        /// <summary>
        /// 既に固定されてるユニットから、余力を作る場所を見付ける
        /// </summary>
        private Square.SquareLoc FindAdditiveOverflowArea(Belretec.Common.Enum.UnitColor color) {
            // Extends a line of at least three with spare capacity by one cell. Example: vertical
            // count 3, capacity 5. The upward walk skips fixed cells and takes the first cell past
            // them if unfixed. If that cell is missing or neither fixed nor unfixed, the downward
            // side is tried, then right and left.
            foreach (var unit in fixedSelfUnits[color]) {
                var cell = pathFindingField.Get(unit.Square.location);
                // 心棒繋ぎ
                var count = cell.model.verticalConnectingCount;
                var capacity = cell.model.verticalCapacity;
                // Only lines already holding 3 or more with spare capacity are extended. Fixed
                // cells are skipped to reach the first cell past them, taken only when free.
                if (count >= 3 && capacity > count) {
                    var c = cell.OwnerTop;
                    for (; c != null && c.model.IsFixed; c = c.OwnerTop) { }
                    if (c != null && c.model.IsUnfixed) {
                        return c.location;
                    }
                    var cb = cell.OwnerBottom;
                    for (; cb != null && cb.model.IsFixed; cb = cb.OwnerBottom) { }
                    if (cb != null && cb.model.IsUnfixed) {
                        return cb.location;
                    }
                }
                // 横棒繋ぎ
                count = cell.model.horizontalConnectingCount;
                capacity = cell.model.horizontalCapacity;
                if (count >= 3 && capacity > count) {
                    var c = cell.OwnerRight;
                    for (; c != null && c.model.IsFixed; c = c.OwnerRight) { }
                    if (c != null && c.model.IsUnfixed) {
                        return c.location;
                    }
                    var cl = cell.OwnerLeft;
                    for (; cl != null && cl.model.IsFixed; cl = cl.OwnerLeft) { }
                    if (cl != null && cl.model.IsUnfixed) {
                        return cl.location;
                    }
                }
            }
            return new Square.SquareLoc(-1, -1);
        }
        #endregion
    }
}
