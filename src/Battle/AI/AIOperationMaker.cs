/*
 * Plans one turn of AI operations as a coroutine. MakeOperation walks the brain's operation aims
 * in order: it first moves each color's captain toward its target position, then lines up three
 * same-color soldiers (a new or extended combo) or adds one soldier past an existing run of three
 * or more, and writes the capped list into the supplied PlayerOperation. Each planned path's swaps
 * are applied to Brain.Field with Unit.SwapLogical and each destination goes to the path field's
 * Fix, so later plans in the same call start from the earlier results. Per-color unfixed and fixed
 * lists record which units have already been placed. FieldCellContainer, ImaginaryField, Cell and
 * PathFindingModel provide a 6 by 8 grid whose Owner directions are flipped on both axes for the
 * left player, so searches can use the owner's own up, down, left and right. Whatever drives the
 * iterator must run each yielded nested IEnumerator to completion before resuming, because the
 * code reads the lists it filled right after.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Enum;
using UnityEngine;


namespace Belretec.Battle.AI
{
    /// <summary>
    /// Holds per-call planning state in instance fields that each MakeOperation call rebuilds, so
    /// one instance should not run two MakeOperation calls at once.
    /// </summary>
    public class BasicOperationMaker : BasicAIBrain.IOperationMaker
    {
        /// <summary>
        /// Upper bound on the returned list; MakeOperation cuts the list to this length only after
        /// planning is done.
        /// </summary>
        public int MaxOperationCount { get; set; }
        /// <summary>
        /// Soft stop: once the planned list reaches this size no further aims are read, but the aim
        /// that crossed it keeps all its moves. With 12 and 20, a list at 10 that gains 7 attack
        /// moves stops at 17 and is returned whole.
        /// </summary>
        public int QuitOperationCount { get; set; }
        public BasicAIBrain Brain { get; private set; }

        private PathFindingField pathFindingField;

        /// <summary>
        /// Per color, soldiers not yet used by a planned move; Move takes a unit out of here and
        /// into fixedSelfUnits, so FindNearSoldier cannot pick the same soldier twice.
        /// </summary>
        private Dictionary<UnitColor, List<Soldier>> unfixedSelfUnits = new Dictionary<UnitColor, List<Soldier>>();
        /// <summary>
        /// Per color, units already placed in this call, captains included; the combo and overflow
        /// searches extend runs outward from these units' cells.
        /// </summary>
        private Dictionary<UnitColor, List<Unit>> fixedSelfUnits = new Dictionary<UnitColor, List<Unit>>();

        public BasicOperationMaker(int quitOperationCount = 12, int maxOperationCount = 20)
        {
            QuitOperationCount = quitOperationCount;
            MaxOperationCount = maxOperationCount;
        }

        public void Init(BasicAIBrain brain)
        {
        }

        /// <summary>
        /// Nothing is written to ret until the final step, so ret holds no new plan while the
        /// iterator is still running.
        /// </summary>
        public IEnumerator MakeOperation(BasicAIBrain brain, Dictionary<UnitColor, Square.SquareLoc> captainPositions,
            IEnumerable<BasicAIBrain.OperationAim> operationAims, PlayerOperation ret)
        {
            Brain = brain;

            InitMakingOperation();
            yield return null;

            var operations = new List<PlayerOperation.Operation>();
            // No entry means the captain move is still due, true means a Move aim asked for it and
            // it is still due, and false means it has been planned. Attack and FireSkill read a
            // missing entry as true, so the captain is moved once per color even without a Move
            // aim.
            var IsMoved = new Dictionary<UnitColor, bool>();

            // Only colors with a living captain are planned; a color is dropped when an attack
            // finds nothing to do, and the loop ends when none remain.
            var canIncreaseColors = new HashSet<UnitColor>(brain.SelfAliveCaptainUnits.Select(cu => cu.Color));

            // Must follow InitMakingOperation, which creates the path field, and comes before any
            // soldier move is planned.
            ReserveCaptainLocations(captainPositions.Values);
            yield return null;

            foreach (var operationAim in operationAims)
            {
                var color = operationAim.color;
                if (canIncreaseColors.Count <= 0) break;
                if (!canIncreaseColors.Contains(color)) continue;
                yield return null;

                switch (operationAim.operationType)
                {
                    case BasicAIBrain.OperationType.Attack:
                    {
                        if (IsMoved.GetValueOrDefault(color, true))
                        {
                            var moveOpes = new List<PlayerOperation.OperationMove>();
                            // captainPositions[color] throws KeyNotFoundException if the color has
                            // no entry.
                            yield return AddOperationMove(color, captainPositions[color], moveOpes);
                            AddOperationHelper(operations, moveOpes);
                            // Set to false so later Attack or FireSkill aims of this color do not
                            // move the captain again, and a later Move aim for it is treated as a
                            // repeat.
                            IsMoved[color] = false;
                            yield return null;
                        }

                        var playerOperation = new PlayerOperation();
                        yield return AddOperationAttack(color, playerOperation);
                        // An empty list means neither a combo nor an overflow move was found;
                        // removing the color skips all its later aims.
                        if (playerOperation.operations.Count <= 0)
                        {
                            canIncreaseColors.Remove(color);
                            break;
                        }
                        else
                        {
                            operations.AddRange(playerOperation.operations);
                        }
                        break;
                    }
                    case BasicAIBrain.OperationType.FireSkill:
                    {
                        if (IsMoved.GetValueOrDefault(color, true))
                        {
                            var moveOpes = new List<PlayerOperation.OperationMove>();
                            yield return AddOperationMove(color, captainPositions[color], moveOpes);
                            AddOperationHelper(operations, moveOpes);
                            IsMoved[color] = false;
                        }
                        operations.Add(new PlayerOperation.OperationSkill(color));
                        break;
                    }
                    case BasicAIBrain.OperationType.Move:
                    {
                        // A second Move aim for a color, or a Move aim after an Attack or
                        // FireSkill already moved that captain, only logs a warning.
                        if (IsMoved.ContainsKey(color))
                        {
                            Debug.LogWarning("{0} move operation aim called twice!".Fmt(color));
                            break;
                        }
                        IsMoved.Add(color, true);
                        break;
                    }
                    default:
                        break;
                }
                // Checked only between aims, so one aim's operations are never split by this stop.
                if (operations.Count >= QuitOperationCount) break;
                yield return null;
            }
            yield return null;

            // Math.Min keeps GetRange in range: with MaxOperationCount 20, 7 operations are
            // returned as they are, and 25 are cut to the first 20.
            ret.operations = operations.GetRange(0, Math.Min(MaxOperationCount, operations.Count));
        }

        /// <summary>
        /// Every UnitColor value gets an unfixed list copied from the brain's soldiers, which is
        /// empty when the brain has none for it, and an empty fixed list, so later indexing by
        /// color never misses a key.
        /// </summary>
        private void InitMakingOperation()
        {
            unfixedSelfUnits.Clear();
            fixedSelfUnits.Clear();

            foreach (UnitColor color in Enum.GetValues(typeof (UnitColor)))
            {
                var colorUnits = new List<Soldier>();

                List<Soldier> soldiers;
                if (Brain.SelfSoldiersPerColor.TryGetValue(color, out soldiers))
                {
                    foreach (var soldier in soldiers)
                        colorUnits.Add(soldier);
                }

                unfixedSelfUnits.Add(color, colorUnits);
                fixedSelfUnits.Add(color, new List<Unit>());
            }

            // A new path field is built on each call, so reservations and fixes from earlier calls
            // do not carry over.
            pathFindingField = new PathFindingField();
            pathFindingField.Init(Brain.Field, Brain.Owner);


        }

        private void ReserveCaptainLocations(IEnumerable<Square.SquareLoc> captainLocations)
        {
            foreach (var captainLocation in captainLocations)
            {
                pathFindingField.Reserve(captainLocation);
            }
        }

        /// <summary>
        /// An overflow move is tried only when IncreaseCombo left operations null. ret always ends
        /// non-null, and is empty when neither found anything, which MakeOperation checks by Count.
        /// </summary>
        private IEnumerator AddOperationAttack(UnitColor color, PlayerOperation ret)
        {
            yield return IncreaseCombo(color, ret);
            if (ret.operations == null)
                yield return IncreaseOverflow(color, ret);

            if (ret.operations == null)
                ret.operations = new List<PlayerOperation.Operation>(); // empty
        }

        /// <summary>
        /// With no living captain for the color the list is left empty; otherwise the captain's
        /// current square is the start of the move.
        /// </summary>
        private IEnumerator AddOperationMove(UnitColor captainColor, Square.SquareLoc destination,
            List<PlayerOperation.OperationMove> operations)
        {
            var cu = Brain.SelfAliveCaptainUnitPerColor.GetValueOrDefault(captainColor, null);
            if (cu == null)
            {
                operations.Clear();
                yield break;
            }
            yield return Move(cu.Square.location, destination, operations);
        }

        private void AddOperationHelper(List<PlayerOperation.Operation> operations,
            List<PlayerOperation.OperationMove> src)
        {
            foreach (var operationMove in src)
            {
                operations.Add(operationMove);
            }
        }

        /// <summary>
        /// Null counts as blocked, so the direction walks stop at the grid edge or at a missing
        /// square as well as at any fixed, reserved or opponent cell.
        /// </summary>
        private bool IsUnfixed(Cell<PathFindingModel> cell)
        {
            if (cell == null) return false;
            return cell.model.IsUnfixed;
        }

        /// <summary>
        /// Plans the path, applies its swaps to Brain.Field, marks destLoc fixed in the path field,
        /// and moves the unit that stood on srcLoc from its color's unfixed list to its fixed list.
        /// The square is read before the swaps, so the unit booked is the one that started the
        /// move.
        /// </summary>
        private IEnumerator Move(Square.SquareLoc srcLoc, Square.SquareLoc destLoc,
            List<PlayerOperation.OperationMove> operations)
        {
            var square = Brain.Field.GetNormalSquare(srcLoc);
            if (square == null)
            {
                operations.Clear();
                yield break;
            }
            var unit = square.unit;

            var path = pathFindingField.MakePath(srcLoc, destLoc);
            yield return null;

            operations.AddRange(path);

            // Loops over the whole list, so callers pass a new empty list; any entries already in
            // it would have their swaps applied a second time.
            foreach (var operation in operations)
            {
                foreach (var swap in operation.swaps)
                {
                    Unit.SwapLogical(Brain.Field, swap.selected, swap.target);
                }
            }
            yield return null;

            pathFindingField.Fix(destLoc);
            yield return null;

            // If the unit is not a Soldier the as-cast gives null and Remove finds nothing, but
            // the unit is still added to the fixed list.
            unfixedSelfUnits[unit.Color].Remove(unit as Soldier);
            fixedSelfUnits[unit.Color].Add(unit);
        }

        /// <summary>
        /// Picks the soldier with the smallest Manhattan distance: from (1,2) to (4,3) that is 3 +
        /// 1 = 4. Callers check that enough soldiers remain before calling.
        /// </summary>
        private Soldier FindNearSoldier(ICollection<Soldier> soldiers, Square.SquareLoc location)
        {
            return soldiers.MinBy(soldier =>
            {
                var squareLoc = soldier.Square.location;
                return Math.Abs(squareLoc.x - location.x) + Math.Abs(squareLoc.y - location.y);
            });
        }

        /// <summary>
        /// Prefers extending a run of this color's fixed units, and otherwise uses any straight run
        /// of three free cells.
        /// </summary>
        private IEnumerator IncreaseCombo(UnitColor color, PlayerOperation playerOperation)
        {
            playerOperation.operations = null;

            if (unfixedSelfUnits[color].Count <= 0) yield break;
            var comboPlace = FindAdditiveComboArea(color);
            yield return null;
            if (comboPlace.Count <= 0) comboPlace = FindNewComboArea();
            yield return null;

            // Needs at least as many unfixed soldiers as cells to fill: with 1 soldier and 2 empty
            // cells nothing is planned. Leaving operations null lets the caller fall back to an
            // overflow move.
            if (comboPlace.Count <= 0 || unfixedSelfUnits[color].Count < comboPlace.Count) yield break;

            playerOperation.operations = new List<PlayerOperation.Operation>();

            // Each target cell takes the nearest remaining soldier; Move removes that soldier from
            // the unfixed list, so every cell gets a different one.
            foreach (var destLoc in comboPlace)
            {
                var useUnit = FindNearSoldier(unfixedSelfUnits[color], destLoc);
                var srcLoc = useUnit.Square.location;
                var operationMoves = new List<PlayerOperation.OperationMove>();
                yield return Move(srcLoc, destLoc, operationMoves);
                AddOperationHelper(playerOperation.operations, operationMoves);
            }
        }

        /// <summary>
        /// Returns the free cells needed to bring one fixed unit's run to three, trying the fixed
        /// units in list order and, for each unit, vertical before horizontal. restCount is the
        /// number still missing: with verticalConnectingCount 1 it is 2, so up to two cells are
        /// taken, first walking owner-top and then owner-bottom while the cells stay free.
        /// Directions with capacity under 3 are not tried, and an empty list means no unit had
        /// enough free room.
        /// </summary>
        private List<Square.SquareLoc> FindAdditiveComboArea(UnitColor color)
        {
            var ret = new List<Square.SquareLoc>();
            foreach (var unit in fixedSelfUnits[color])
            {
                ret.Clear();
                var fixedCell = pathFindingField.Get(unit.Square.location);
                var restCount = 3 - fixedCell.model.verticalConnectingCount;
                if (restCount > 0 && fixedCell.model.verticalCapacity >= 3)
                {
                    Cell<PathFindingModel> cell;
                    // Takes only contiguous free cells outward from the fixed cell; the bottom
                    // walk fills whatever the top walk left short.
                    for (cell = fixedCell.OwnerTop; ret.Count < restCount && IsUnfixed(cell); cell = cell.OwnerTop)
                    {
                        ret.Add(cell.location);
                    }
                    for (cell = fixedCell.OwnerBottom; ret.Count < restCount && IsUnfixed(cell); cell = cell.OwnerBottom)
                    {
                        ret.Add(cell.location);
                    }
                }
                // A vertical row that is already full yields no cells here, so the search goes on
                // to the horizontal direction and then to the other fixed units.
                if (restCount > 0 && ret.Count >= restCount) return ret;
                // The horizontal pass starts from an empty list, so a partial vertical run does
                // not count toward this total.
                ret.Clear();
                restCount = 3 - fixedCell.model.horizontalConnectingCount;
                if (restCount > 0 && fixedCell.model.horizontalCapacity >= 3)
                {
                    Cell<PathFindingModel> cell;
                    for (cell = fixedCell.OwnerRight; ret.Count < restCount && IsUnfixed(cell); cell = cell.OwnerRight)
                    {
                        ret.Add(cell.location);
                    }
                    for (cell = fixedCell.OwnerLeft; ret.Count < restCount && IsUnfixed(cell); cell = cell.OwnerLeft)
                    {
                        ret.Add(cell.location);
                    }
                }
                if (restCount > 0 && ret.Count >= restCount) return ret;
            }

            ret.Clear();
            return ret;
        }

        /// <summary>
        /// Looks for a fresh run for any color, since it ignores color and existing runs. The first
        /// candidate in iteration order that works is returned, with the downward run checked
        /// before the rightward one; the list is empty when none is found.
        /// </summary>
        private List<Square.SquareLoc> FindNewComboArea()
        {
            var ret = new List<Square.SquareLoc>();
            // The three collected cells start at the first cell and run below it or to the right
            // of it.
            foreach (var first in pathFindingField.AllSquaresOwnerTopToBottom())
            {
                if (!first.model.IsUnfixed) continue;

                ret.Clear();
                Cell<PathFindingModel> cell;
                for (cell = first; ret.Count < 3 && IsUnfixed(cell); cell = cell.OwnerBottom)
                {
                    ret.Add(cell.location);
                }
                if (ret.Count >= 3) return ret;

                ret.Clear();
                for (cell = first; ret.Count < 3 && IsUnfixed(cell); cell = cell.OwnerRight)
                {
                    ret.Add(cell.location);
                }
                if (ret.Count >= 3) return ret;
            }

            ret.Clear();
            return ret;
        }

        /// <summary>
        /// Adds one unit to a run of three or more that still has room, moving the nearest unfixed
        /// soldier of this color to the free cell just past the run; operations stay null when
        /// nothing is planned.
        /// </summary>
        private IEnumerator IncreaseOverflow(UnitColor color, PlayerOperation ret)
        {
            ret.operations = null;

            if (unfixedSelfUnits[color].Count <= 0) yield break;
            var destLoc = FindAdditiveOverflowArea(color);
            yield return null;

            var destCell = pathFindingField.Get(destLoc);
            if (destCell == null) yield break;

            ret.operations = new List<PlayerOperation.Operation>();

            var useUnit = FindNearSoldier(unfixedSelfUnits[color], destLoc);
            var srcLoc = useUnit.Square.location;
            var operationMoves = new List<PlayerOperation.OperationMove>();
            yield return Move(srcLoc, destLoc, operationMoves);
            AddOperationHelper(ret.operations, operationMoves);
        }

        /// <summary>
        /// Returns the free cell just past a run of this color that already has three or more and
        /// is below its capacity, for example verticalConnectingCount 3 with verticalCapacity 5.
        /// For each fixed unit it tries owner-top, owner-bottom, owner-right and then owner-left,
        /// and returns (-1, -1) when none is found.
        /// </summary>
        private Square.SquareLoc FindAdditiveOverflowArea(UnitColor color)
        {
            foreach (var unit in fixedSelfUnits[color])
            {
                var fixedCell = pathFindingField.Get(unit.Square.location);
                var conn = fixedCell.model.verticalConnectingCount;
                var cap = fixedCell.model.verticalCapacity;
                if (conn >= 3 && conn < cap)
                {
                    var topCell = fixedCell.OwnerTop;
                    // Steps over this player's own fixed soldiers to the first cell past the row;
                    // only a free cell is returned.
                    while (topCell != null && topCell.model.IsFixed)
                        topCell = topCell.OwnerTop;
                    // A walk that ends on a reserved or opponent cell or at the edge gives nothing
                    // on that side, and the next side is tried.
                    if (topCell != null && topCell.model.IsUnfixed)
                        return topCell.location;

                    var bottomCell = fixedCell.OwnerBottom;
                    while (bottomCell != null && bottomCell.model.IsFixed)
                        bottomCell = bottomCell.OwnerBottom;
                    if (bottomCell != null && bottomCell.model.IsUnfixed)
                        return bottomCell.location;
                }
                conn = fixedCell.model.horizontalConnectingCount;
                cap = fixedCell.model.horizontalCapacity;
                if (conn >= 3 && conn < cap)
                {
                    var rightCell = fixedCell.OwnerRight;
                    while (rightCell != null && rightCell.model.IsFixed)
                        rightCell = rightCell.OwnerRight;
                    if (rightCell != null && rightCell.model.IsUnfixed)
                        return rightCell.location;

                    var leftCell = fixedCell.OwnerLeft;
                    while (leftCell != null && leftCell.model.IsFixed)
                        leftCell = leftCell.OwnerLeft;
                    if (leftCell != null && leftCell.model.IsUnfixed)
                        return leftCell.location;
                }
            }

            return new Square.SquareLoc(-1, -1);
        }
    }

    /// <summary>
    /// Fixed 6 by 8 grid indexed [x, y]; the array is sized from the constant Width and Height in
    /// the constructor.
    /// </summary>
    public class FieldCellContainer<T>
    {
        public T[,] cells; // [x,y]

        public FieldCellContainer()
        {
            cells = new T[Width, Height];
        }

        public int Width { get { return 6; } }
        public int Height { get { return 8; } }

        public T Get(Square.SquareLoc loc)
        {
            return Get(loc.x, loc.y);
        }

        /// <summary>
        /// Out-of-range coordinates give default(T), which is null for the Cell types here, instead
        /// of throwing; the neighbour and direction lookups rely on this at the edges.
        /// </summary>
        public T Get(int x, int y)
        {
            if (x < 0 || x >= cells.GetLength(0) || y < 0 || y >= cells.GetLength(1))
                return default(T);
            return cells[x, y];
        }

        public void Set(Square.SquareLoc loc, T cell)
        {
            Set(loc.x, loc.y, cell);
        }

        /// <summary>
        /// Unlike Get, there is no bounds check, so out-of-range coordinates throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void Set(int x, int y, T cell)
        {
            cells[x, y] = cell;
        }
    }

    /// <summary>
    /// Grid of Cell&lt;TModel&gt; built from a Field's normal squares, with each cell's model made
    /// by CreateModelFromSquare.
    /// </summary>
    public class ImaginaryField<TModel> : FieldCellContainer<Cell<TModel>>
    {
        public Field Field { get; set; }
        public Player Owner { get; set; }

        public ImaginaryField()
        {

        }

        /// <summary>
        /// Field and Owner are set before the loop because UpdateDirectionFunctions reads them.
        /// Grid positions with no normal square stay null, and the lookups treat them as edges.
        /// </summary>
        public void Init(Field field, Player owner)
        {
            Field = field;
            Owner = owner;

            foreach (var square in field.AllNormalSquares)
            {
                var cell = new Cell<TModel>();
                cells[square.location.x, square.location.y] = cell;
                cell.field = this;
                cell.location = square.location;
                cell.model = CreateModelFromSquare(square);
                // Must come after field and location are set; the direction closures read location
                // each time they run.
                cell.UpdateDirectionFunctions();
            }
        }

        /// <summary>
        /// Afterwards every Get returns default because the 0 by 0 array puts every coordinate out
        /// of range, and calling Init again throws IndexOutOfRangeException because it indexes
        /// cells directly.
        /// </summary>
        public void Release()
        {
            cells = new Cell<TModel>[0, 0];
            Field = null;
            Owner = null;
        }

        /// <summary>
        /// Builds a cell's model from its square; this version gives default(TModel), which is null
        /// for reference types.
        /// </summary>
        protected virtual TModel CreateModelFromSquare(Square square)
        {
            return default(TModel);
        }

        /// <summary>
        /// Breadth-first search from start over Neighbours that returns the first cell satisfying
        /// predicate, which is the nearest match in steps across existing cells, or null when none
        /// matches. Cells that are queued more than once are skipped through checkedCells.
        /// </summary>
        public Cell<TModel> Find(Func<Cell<TModel>, bool> predicate, Square.SquareLoc start)
        {
            Queue<Cell<TModel>> stack = new Queue<Cell<TModel>>();
            List<Cell<TModel>> checkedCells = new List<Cell<TModel>>();
            Cell<TModel> startCell = Get(start);
            stack.Enqueue(startCell);
            while (stack.Count > 0)
            {
                Cell<TModel> checkingCell = stack.Dequeue();
                if (checkedCells.Contains(checkingCell))
                    continue;
                if (predicate(checkingCell))
                    return checkingCell;
                else
                {
                    checkedCells.Add(checkingCell);
                    IEnumerable<IHasNeighbours<Cell<TModel>>> neighbours = checkingCell.Neighbours;
                    foreach (Cell<TModel> n in neighbours)
                        stack.Enqueue(n);
                }
            }
            return null; // if no match
        }

        /// <summary>
        /// Swaps only the two array slots; the Cell objects themselves are not changed.
        /// </summary>
        public void Swap(Square.SquareLoc location1, Square.SquareLoc location2)
        {
            Cell<TModel> temp = Get(location1);
            Set(location1, Get(location2));
            Set(location2, temp);
        }
    }

    /// <summary>
    /// One grid position holding its model, its location and a reference to its field. The At
    /// properties give absolute neighbours, where top is y + 1, and the Owner properties give
    /// neighbours as the field's Owner sees them.
    /// </summary>
    public class Cell<TModel> : IHasNeighbours<Cell<TModel>>
    {
        public TModel model;

        public Square.SquareLoc location;
        public ImaginaryField<TModel> field;

        private Func<Cell<TModel>> ownerTop;
        private Func<Cell<TModel>> ownerBottom;
        private Func<Cell<TModel>> ownerRight;
        private Func<Cell<TModel>> ownerLeft;

        /// <summary>
        /// Up to four neighbours; those at the edge or at missing squares are left out. Each is
        /// fetched again from field by its location.
        /// </summary>
        public IEnumerable<IHasNeighbours<Cell<TModel>>> Neighbours
        {
            get
            {
                List<IHasNeighbours<Cell<TModel>>> neighbours = new List<IHasNeighbours<Cell<TModel>>>();
                var atTop = AtTop;
                if (atTop != null)
                    neighbours.Add(field.Get(atTop.location));
                var atBottom = AtBottom;
                if (atBottom != null)
                    neighbours.Add(field.Get(atBottom.location));
                var atLeft = AtLeft;
                if (atLeft != null)
                    neighbours.Add(field.Get(atLeft.location));
                var atRight = AtRight;
                if (atRight != null)
                    neighbours.Add(field.Get(atRight.location));

                return neighbours;
            }
        }

        public Cell<TModel> AtTop
        {
            get { return field.Get(location.x, location.y + 1); }
        }

        public Cell<TModel> AtBottom
        {
            get { return field.Get(location.x, location.y - 1); }
        }

        public Cell<TModel> AtRight
        {
            get { return field.Get(location.x + 1, location.y); }
        }

        public Cell<TModel> AtLeft
        {
            get { return field.Get(location.x - 1, location.y); }
        }

        /// <summary>
        /// For the left player every owner direction is the opposite absolute one, the board turned
        /// half a turn: OwnerTop of (2,5) is (2,4) and OwnerRight is (1,5). For any other owner the
        /// owner directions match the absolute ones. Until this runs, the Owner properties throw
        /// NullReferenceException because the delegates are unset.
        /// </summary>
        public void UpdateDirectionFunctions()
        {
            if (field.Owner == field.Field.Singletons.players.LeftPlayer)
            {
                ownerTop = () => AtBottom;
                ownerBottom = () => AtTop;
                ownerRight = () => AtLeft;
                ownerLeft = () => AtRight;
            }
            else
            {
                ownerTop = () => AtTop;
                ownerBottom = () => AtBottom;
                ownerRight = () => AtRight;
                ownerLeft = () => AtLeft;
            }
        }

        public Cell<TModel> OwnerTop
        {
            get { return ownerTop(); }
        }

        public Cell<TModel> OwnerBottom
        {
            get { return ownerBottom(); }
        }

        public Cell<TModel> OwnerRight
        {
            get { return ownerRight(); }
        }

        public Cell<TModel> OwnerLeft
        {
            get { return ownerLeft(); }
        }
    }

    /// <summary>
    /// Per-cell planning state for the path field. The combo searches take only Unfixed cells as
    /// targets, and the overflow search steps over Fixed cells.
    /// </summary>
    public class PathFindingModel
    {
        public enum FixedState
        {
            Unfixed, Fixed, Reserved, Opponent
        }
        public FixedState fixedState;

        /// <summary>
        /// FindAdditiveComboArea takes 3 minus a connecting count as the number of cells still
        /// missing and skips a direction whose capacity is under 3. FindAdditiveOverflowArea
        /// extends a run only when its count is at least 3 and below the capacity.
        /// </summary>
        public int verticalConnectingCount;
        public int horizontalConnectingCount;

        public int verticalCapacity;
        public int horizontalCapacity;

        public bool IsUnfixed { get { return fixedState == FixedState.Unfixed; } }
        public bool IsFixed { get { return fixedState == FixedState.Fixed; } }
        public bool IsReserved { get { return fixedState == FixedState.Reserved; } }
        public bool IsOpponent { get { return fixedState == FixedState.Opponent; } }
    }
}
