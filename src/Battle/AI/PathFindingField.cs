/*
 * Models the owner's side of the board as a grid of path-finding cells and plans unit moves across
 * it. Cells start Unfixed on the owner's squares and Opponent elsewhere. Reserve and Fix change a
 * cell's state and recompute the vertical and horizontal connecting count and capacity of cells in
 * its column and row, and later calls read those values back. MakePath runs A* with GetCost over
 * the current states and turns the found path into a list of single-step move operations. Clone
 * copies every cell's values into a new field built on the same board and owner.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Belretec.Common;
using Belretec.Common.Enum;

namespace Belretec.Battle.AI
{
    public class PathFindingField : ImaginaryField<PathFindingModel>
    {
        protected override PathFindingModel CreateModelFromSquare(Square square)
        {
            var cell = new PathFindingModel();
            // Squares belonging to the field's owner are open for planning. Every other square is
            // marked Opponent, which GetCost prices at 100 and which ends the connection walks.
            if (square.Owner == Owner)
            {
                cell.fixedState = PathFindingModel.FixedState.Unfixed;
            }
            else
            {
                cell.fixedState = PathFindingModel.FixedState.Opponent;
            }
            return cell;
        }

        public IEnumerable<Cell<PathFindingModel>> AllSquaresOwnerTopToBottom()
        {
            // For the left player the row order is reversed, so this yields rows from the highest
            // y index down. AllSquaresOwnerBottomToTop does the opposite for each side.
            if (Owner == Field.Singletons.players.LeftPlayer)
            {
                return AllSquaresBottomToTop();
            }
            return AllSquaresTopToBottom();
        }

        public IEnumerable<Cell<PathFindingModel>> AllSquaresOwnerBottomToTop()
        {
            if (Owner != Field.Singletons.players.LeftPlayer)
            {
                return AllSquaresBottomToTop();
            }
            return AllSquaresTopToBottom();
        }

        public IEnumerable<Cell<PathFindingModel>> AllSquaresTopToBottom()
        {
            // The outer loop is y, so all cells of row 0 come before row 1; within a row, x runs
            // from 0 upward.
            for (int y = 0; y < cells.GetLength(1); y++)
            {
                for (int x = 0; x < cells.GetLength(0); x++)
                {
                    yield return cells[x, y];
                }
            }
        }

        public IEnumerable<Cell<PathFindingModel>> AllSquaresBottomToTop()
        {
            // Same column order as AllSquaresTopToBottom, but rows are visited from the last y
            // index back to 0.
            for (int y = cells.GetLength(1) - 1; y >= 0; y--)
            {
                for (int x = 0; x < cells.GetLength(0); x++)
                {
                    yield return cells[x, y];
                }
            }
        }

        public PathFindingField Clone()
        {
            var result = new PathFindingField();
            // Init rebuilds the cells for the same board and owner. The loop then overwrites the
            // five model values, so the copy matches this field's current states and counts rather
            // than the fresh ones from CreateModelFromSquare.
            result.Init(Field, Owner);
            for (int x = 0; x < cells.GetLength(0); x++)
            {
                for (int y = 0; y < cells.GetLength(1); y++)
                {
                    var resultModel = result.cells[x, y].model;
                    var srcModel = cells[x, y].model;
                    resultModel.fixedState = srcModel.fixedState;
                    resultModel.verticalConnectingCount = srcModel.verticalConnectingCount;
                    resultModel.horizontalConnectingCount = srcModel.horizontalConnectingCount;
                    resultModel.verticalCapacity = srcModel.verticalCapacity;
                    resultModel.horizontalCapacity = srcModel.horizontalCapacity;
                }
            }
            return result;
        }

        public List<PlayerOperation.OperationMove> MakePath(Square.SquareLoc src, Square.SquareLoc dest)
        {
            var result = new List<PlayerOperation.OperationMove>();
            // Equal source and destination need no move, so an empty list is returned. An
            // unreachable destination also yields an empty list, after the warning.
            if (src == dest)
            {
                return result;
            }

            // The heuristic is the Manhattan distance from a cell to dest. Costs come from
            // GetCost, which charges 1 for unfixed and reserved cells, 2 for fixed ones and 100
            // for opponent cells.
            var path = AStar.FindPath(Get(src), Get(dest), GetCost, cell => Math.Abs(cell.location.x - dest.x) + Math.Abs(cell.location.y - dest.y));
            if (path == null)
            {
                Debug.LogWarning("cannot make path");
                return result;
            }

            // One move per consecutive pair of path cells, from src toward dest.
            for (int i = 1; i < path.path.Count; i++)
            {
                result.Add(CreateOperation(path.path[i - 1], path.path[i]));
            }

            // Walking back from the destination end, each step whose target cell is fixed is
            // appended again. Example: path A, B, C with only B fixed gives A→B, B→C, then A→B.
            for (int j = path.path.Count - 1; j >= 1; j--)
            {
                var c = path.path[j];
                if (c.model.IsFixed)
                {
                    result.Add(CreateOperation(path.path[j - 1], path.path[j]));
                }
            }

            return result;
        }

        private PlayerOperation.OperationMove CreateOperation(Cell<PathFindingModel> selected, Cell<PathFindingModel> target)
        {
            var moves = new List<Unit.SwapMove>();
            moves.Add(new Unit.SwapMove(selected.location, target.location));
            return new PlayerOperation.OperationMove(moves);
        }

        public void Reserve(Square.SquareLoc location)
        {
            Reserve(Get(location));
        }

        public void Reserve(Cell<PathFindingModel> cell)
        {
            // A reserved cell stops every connection walk in AddConnectingCountAndCapacity. So the
            // whole column above and below and the whole row on each side are recomputed, while
            // the reserved cell's own counts stay as they were.
            cell.model.fixedState = PathFindingModel.FixedState.Reserved;

            for (var cur = cell.AtTop; cur != null; cur = cur.AtTop)
            {
                SetVerticalConnection(cur);
            }
            for (var cur = cell.AtBottom; cur != null; cur = cur.AtBottom)
            {
                SetVerticalConnection(cur);
            }
            for (var cur = cell.AtRight; cur != null; cur = cur.AtRight)
            {
                SetHorizontalConnection(cur);
            }
            for (var cur = cell.AtLeft; cur != null; cur = cur.AtLeft)
            {
                SetHorizontalConnection(cur);
            }
        }

        public void Fix(Square.SquareLoc location)
        {
            Fix(Get(location));
        }

        public void Fix(Cell<PathFindingModel> cell)
        {
            // The state must be set before SetConnection, because GetColor returns None for cells
            // that are not fixed. The cell's own counts are computed before the neighbour updates,
            // since those copy them onto same-coloured cells.
            cell.model.fixedState = PathFindingModel.FixedState.Fixed;
            SetConnection(cell);
            UpdateNeighborConnection(cell, c => c.AtTop, c => c.model.verticalConnectingCount = cell.model.verticalConnectingCount, c => c.model.verticalCapacity = cell.model.verticalCapacity, SetVerticalConnection);
            UpdateNeighborConnection(cell, c => c.AtBottom, c => c.model.verticalConnectingCount = cell.model.verticalConnectingCount, c => c.model.verticalCapacity = cell.model.verticalCapacity, SetVerticalConnection);
            UpdateNeighborConnection(cell, c => c.AtRight, c => c.model.horizontalConnectingCount = cell.model.horizontalConnectingCount, c => c.model.horizontalCapacity = cell.model.horizontalCapacity, SetHorizontalConnection);
            UpdateNeighborConnection(cell, c => c.AtLeft, c => c.model.horizontalConnectingCount = cell.model.horizontalConnectingCount, c => c.model.horizontalCapacity = cell.model.horizontalCapacity, SetHorizontalConnection);
        }

        private UnitColor GetColor(Cell<PathFindingModel> cell)
        {
            if (!cell.model.IsFixed)
            {
                return UnitColor.None;
            }
            // A fixed cell with no normal square on the board also counts as colourless.
            var sq = cell.field.Field.GetNormalSquare(cell.location);
            if (sq == null)
            {
                return UnitColor.None;
            }
            return sq.unit.Color;
        }

        private void SetConnection(Cell<PathFindingModel> cell)
        {
            SetVerticalConnection(cell);
            SetHorizontalConnection(cell);
        }

        private void SetVerticalConnection(Cell<PathFindingModel> cell)
        {
            // Both values start at 1 to count the cell itself, and the upward and downward walks
            // add to them. Example: a fixed red cell has, above it, an unfixed cell, then a fixed
            // red cell, then a fixed blue cell, and nothing passable below. Count becomes 2 and
            // capacity 3.
            int count = 1;
            int capacity = 1;
            AddConnectingCountAndCapacity(cell, c => c.AtTop, ref count, ref capacity);
            AddConnectingCountAndCapacity(cell, c => c.AtBottom, ref count, ref capacity);
            cell.model.verticalConnectingCount = count;
            cell.model.verticalCapacity = capacity;
        }

        private void SetHorizontalConnection(Cell<PathFindingModel> cell)
        {
            int count = 1;
            int capacity = 1;
            AddConnectingCountAndCapacity(cell, c => c.AtRight, ref count, ref capacity);
            AddConnectingCountAndCapacity(cell, c => c.AtLeft, ref count, ref capacity);
            cell.model.horizontalConnectingCount = count;
            cell.model.horizontalCapacity = capacity;
        }

        /// <summary>
        /// Walks from origin in one direction until it reaches the edge, an opponent cell, a
        /// reserved cell or a fixed cell of another colour. Every cell passed adds one to capacity.
        /// Every fixed cell of origin's colour that is passed also adds one to connectingCount. The
        /// stopping cell adds nothing.
        /// </summary>
        private void AddConnectingCountAndCapacity(Cell<PathFindingModel> origin, Func<Cell<PathFindingModel>, Cell<PathFindingModel>> next, ref int connectingCount, ref int capacity)
        {
            var originColor = GetColor(origin);
            var firstIsUnfixed = true;
            for (var cur = next(origin); cur != null && !cur.model.IsOpponent; cur = next(cur))
            {
                // 予約済みのマスより先には移動できない
                if (cur.model.IsReserved)
                {
                    break;
                }

                // 固定されたマスかどうか、固定されているか味方のマスの場合に自身のコマ数に加算
                if (cur.model.IsFixed)
                {
                    if (GetColor(cur) != originColor)
                    {
                        break;
                    }
                    if (firstIsUnfixed)
                    {
                        connectingCount++;
                    }
                    else
                    {
                        firstIsUnfixed = false;
                    }
                }
                capacity++;
            }
        }

        /// <summary>
        /// Propagates origin's fresh counts along one direction through fixed and unfixed cells.
        /// Cells of origin's colour receive origin's capacity, and also its connecting count while
        /// no colourless cell has been crossed. The first cell of another colour stops the walk. If
        /// nothing was updated, that cell and the fixed run of the same colour behind it are
        /// recalculated through recalculateCapacity, because their walks toward origin now stop at
        /// a different colour.
        /// </summary>
        private void UpdateNeighborConnection(Cell<PathFindingModel> origin, Func<Cell<PathFindingModel>, Cell<PathFindingModel>> next, Action<Cell<PathFindingModel>> updateConnectingCount, Action<Cell<PathFindingModel>> updateCapacity, Action<Cell<PathFindingModel>> recalculateCapacity)
        {
            var originColor = GetColor(origin);
            var cur = next(origin);
            var opponentColor = UnitColor.None;
            var beforeUnfix = true; // origin~curの間で全て未固定のマスであったかどうか
            var updated = false;
            for (; cur != null && (cur.model.IsFixed || cur.model.IsUnfixed); cur = next(cur))
            {
                var curColor = GetColor(cur);
                if (curColor == originColor)
                {
                    if (beforeUnfix)
                    {
                        updateConnectingCount(cur);
                    }
                    updateCapacity(cur);
                    updated = true;
                }
                else if (curColor == UnitColor.None)
                {
                    beforeUnfix = false;
                }
                else
                {
                    opponentColor = curColor;
                    break;
                }
            }
            for (; !updated && cur != null && cur.model.IsFixed && GetColor(cur) == opponentColor; cur = next(cur))
            {
                recalculateCapacity(cur);
            }
        }

        protected virtual int GetCost(Cell<PathFindingModel> cell)
        {
            // Opponent and any unlisted state cost 100. A route through them therefore costs far
            // more than a detour through own cells.
            switch (cell.model.fixedState)
            {
                case PathFindingModel.FixedState.Unfixed:
                    return 1;
                case PathFindingModel.FixedState.Fixed:
                    return 2;
                case PathFindingModel.FixedState.Reserved:
                    return 1;
                case PathFindingModel.FixedState.Opponent:
                default:
                    return 100;
            }
        }
    }
}
